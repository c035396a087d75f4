// Stands in for TextMesh Pro's UI text: keeps the text; no mesh is built.
using UnityEngine;

namespace TMPro
{
    [RequireComponent(typeof(RectTransform))]
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public void ForceMeshUpdate()
        {
        }
    }
}

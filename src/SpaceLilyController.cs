/*
 * Bobs the object up and down around its starting position on a sine of game time, scaled by
 * _moveAmplFactor and shifted by _startOffset.
 */
using UnityEngine;

public class SpaceLilyController : MonoBehaviour
{
    [SerializeField]
    private float _moveAmplFactor = 1f;

    [SerializeField]
    private float _startOffset = 0f;

    private Vector3 _defPos;
    private Transform _tr;

    void Start()
    {
        _defPos = transform.position;
        _tr = transform;
    }

    void Update()
    {
        var newY = _defPos.y + _moveAmplFactor * Mathf.Sin(Time.time + _startOffset);
        _tr.position = new Vector3(_defPos.x, newY, _defPos.z);
    }
}

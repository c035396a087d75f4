using UnityEngine;

/// <summary>
/// Destroys its own object a set number of seconds after it starts.
/// </summary>
public class DestroyOverTime : MonoBehaviour
{
    public float time = 1.0f;

	// Use this for initialization
	void Start ()
	{
        Destroy(gameObject, time);
	}	
}

using UnityEngine;

public class ShowWorldPosition : MonoBehaviour
{

	void Start ()
    {
        // Logs the world position once at start.
        Debug.Log(transform.position);
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}

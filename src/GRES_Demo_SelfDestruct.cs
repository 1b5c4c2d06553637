using UnityEngine;

public class GRES_Demo_SelfDestruct : MonoBehaviour
{
	float lifetime = 1.5f;

	// Start is called before the first frame update
	void Start()
	{
		// Called by name, so renaming SelfDestruct stops the call.
		Invoke("SelfDestruct", lifetime);
	}


	void SelfDestruct()
	{
		Destroy(gameObject);
	}
}

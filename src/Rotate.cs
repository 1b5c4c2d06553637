using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float speed = 1;
    // Update is called once per frame
    void Update()
    {
        var rotationToAdd = Vector3.zero;
        // Speed is in degrees per second around local z.
        rotationToAdd.z += speed * Time.deltaTime;
        transform.Rotate(rotationToAdd);
    }
}

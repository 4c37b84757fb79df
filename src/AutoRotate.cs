/*
 * Spins the object about its local up axis at speed degrees per second.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    public float speed = 10f;
    private Transform _trans;
    
    private void Start()
    {
        _trans = transform;
    }
    
    void Update()
    {
        // Scaling by deltaTime keeps rotation independent of frame rate.
        _trans.Rotate(Vector3.up * speed * Time.deltaTime);
    }
}

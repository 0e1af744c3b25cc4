/*
 * Spins the object about the downward axis at m_angle degrees per second, regardless of frame
 * rate.
 */
using UnityEngine;

public class StarMove : MonoBehaviour
{
    [SerializeField]
    public float m_angle = 60;
    void Update()
    {
        transform.Rotate(Vector3.down, m_angle * Time.deltaTime);
    }
}

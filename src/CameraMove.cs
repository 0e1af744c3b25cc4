/*
 * Keeps the camera following the object named Egg at the offset dir, but only once their vertical
 * gap exceeds the height of dir plus m_disY; after that it eases toward the target on each physics
 * step.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour {

    private Vector3 dir;
    private Transform target;

    [SerializeField]
    public float m_time = 0.3f;
    [SerializeField]
    public float m_disY = 2;

    private float m_offsetY;
    private float m_disValueY;


    public Vector3 v = new Vector3(0,0,0);
	// Use this for initialization
	void Start () {
        target = GameObject.Find("Egg").GetComponent<Transform>();
        
        dir = new Vector3(0.1f, 0.7f, -8.3f);
        // With dir.y at 0.7 and m_disY at 2, the camera stays still until the vertical gap passes
        // 2.7 units.
        m_offsetY = Mathf.Abs(dir.y) + m_disY;
	}
	

	void FixedUpdate () {

        m_disValueY = Mathf.Abs(transform.position.y -target.transform.position.y);


        if (m_disValueY > m_offsetY)
        {
            transform.position = Vector3.SmoothDamp(transform.position, target.transform.position + dir, ref v, m_time);
        }
    }
}

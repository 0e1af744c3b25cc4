/*
 * Swings one hook forever with a DOTween sequence built in Start. Local Z turns to m_agnle2,
 * pauses, turns to m_angle1 and pauses again, and SetLoops(-1) repeats this. The defaults give a
 * 6-second cycle.
 */
using UnityEngine;
using DG.Tweening;

public class SnapMove : MonoBehaviour
{
    //鱼钩的移动
    [SerializeField]
    private GameObject m_snag;
    [SerializeField]
    private float m_angle1 = 138f;
    [SerializeField]
    private float m_agnle2 = -36f;
    [SerializeField]
    private float m_rotateTime = 2f;
    [SerializeField]
    private float m_rotateInterval = 1f;

    // Use this for initialization
    void Start()
    {
        Sequence s = DOTween.Sequence();
        s.Append(m_snag.transform.DOLocalRotate(new Vector3(0, 0, m_agnle2), m_rotateTime)).AppendInterval(m_rotateInterval).Append(m_snag.transform.DOLocalRotate(new Vector3(0, 0, m_angle1), m_rotateTime)).AppendInterval(m_rotateInterval).SetLoops(-1);

    }
}

/*
 * Swings two hook objects back and forth forever, each with its own DOTween sequence built once in
 * Start. Each cycle tweens local Z to the second angle, waits, tweens back to the first angle and
 * waits again. SetLoops(-1) repeats the cycle without end. With the defaults one cycle takes 2 + 1
 * + 2 + 1 = 6 seconds, and both hooks share the same time and interval settings.
 */
using UnityEngine;
using DG.Tweening;
public class SnagMoveDouble : MonoBehaviour
{
    //鱼钩的移动
    [SerializeField]
    private GameObject m_snag1;
    [SerializeField]
    private GameObject m_snag2;
    [SerializeField]
    private float m_angle11 = 138f;
    [SerializeField]
    private float m_agnle12 = -36f;
    [SerializeField]
    private float m_angle21 = 138f;
    [SerializeField]
    private float m_agnle22 = -36f;
    [SerializeField]
    private float m_rotateTime = 2f;
    [SerializeField]
    private float m_rotateInterval = 1f;

    // Use this for initialization
    void Start()
    {
        Sequence s = DOTween.Sequence();
        // The first tween starts from the hook's placed rotation, not from m_angle11, so only
        // later cycles swing between the two set angles.
        s.Append(m_snag1.transform.DOLocalRotate(new Vector3(0, 0, m_agnle12), m_rotateTime)).AppendInterval(m_rotateInterval).Append(m_snag1.transform.DOLocalRotate(new Vector3(0, 0, m_angle11), m_rotateTime)).AppendInterval(m_rotateInterval).SetLoops(-1);

        Sequence s1 = DOTween.Sequence();
        s1.Append(m_snag2.transform.DOLocalRotate(new Vector3(0, 0, m_agnle22), m_rotateTime)).AppendInterval(m_rotateInterval).Append(m_snag2.transform.DOLocalRotate(new Vector3(0, 0, m_angle21), m_rotateTime)).AppendInterval(m_rotateInterval).SetLoops(-1);

    }
}

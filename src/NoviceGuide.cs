/*
 * Loops the guide's first child forever, sliding it to local X 200 over 0.5 s, pausing 0.3 s, then
 * sliding it to -100.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NoviceGuide : MonoBehaviour
{
    Transform m_finger;
    // Use this for initialization
    void Start()
    {
        m_finger = transform.GetChild(0);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(m_finger.DOLocalMoveX(200, 0.5f)).
        AppendInterval(0.3f).Append(m_finger.DOLocalMoveX(-100, 0.5f)).
        SetLoops(-1);
    }
}

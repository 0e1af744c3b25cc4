/*
 * Drives the falling egg. It keeps the Rigidbody falling at a fixed speed, bounces off ordinary
 * sectors, smashes whole segments while the streak is three or more, and ends the game on a danger
 * piece. OnCollisionEnter picks the outcome from the collider's name and the m_breakForce streak
 * held by GameControll or EndlessGameCtrl, depending on GameData's mode. A bounce tweens the egg
 * upward, then setStartSpeed resets the streak and restores the falling velocity. Two paused,
 * reusable tweens turn the egg and its trail red while the streak is high, and reverse on each
 * bounce.
 */
using UnityEngine;
using DG.Tweening;

public class EggMove : MonoBehaviour
{
    /// <summary>
    /// Static access to the egg; Awake records the scene's instance here.
    /// </summary>
    public static EggMove Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EggMove();
            }
            return _instance;
        }
    }

    private static EggMove _instance;
    private Rigidbody m_rigidbody;

    /// <summary>
    /// Tuning values: the downward velocity set at start and after each bounce, the bounce rise in
    /// world units, its duration in seconds, and the lift applied on revive.
    /// </summary>
    [SerializeField]
    public float m_startSpeed = -10.0f,
        m_hight = 2.8f,
        m_bounceTime = 0.45f,
        m_revivePosY = 11.0f;
    /// <summary>
    /// Position at the start of the latest bounce; the bounce target is its y plus m_hight.
    /// </summary>
    private Vector3 m_posBounce;
    /// <summary>
    /// Reusable tween that fades the egg's material to red; m_tween does the same for the trail's
    /// colour.
    /// </summary>
    private Sequence m_seq;
    private Material m_material;
    [SerializeField]
    private GameObject m_tail;

    private TrailRenderer m_trailRenderer;
    /// <summary>
    /// Starts as the trail's start colour and is then animated by m_tween; Update writes it back to
    /// the trail every frame.
    /// </summary>
    private Color m_originColor;
    private Tween m_tween;
    /// <summary>
    /// True from the start of a bounce until setStartSpeed runs; while set, Update does not turn
    /// the egg red.
    /// </summary>
    private bool m_isBouncing;

    private void Awake()
    {
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // The initial velocity launches the egg downward at m_startSpeed (-10 by default), and
        // turning off kinematic lets physics move it.
        m_rigidbody = GetComponent<Rigidbody>();
        m_rigidbody.velocity = new Vector3(0, m_startSpeed, 0);
        m_rigidbody.isKinematic = false;
        m_material = GetComponent<MeshRenderer>().material;
        m_trailRenderer = GetComponentInChildren<TrailRenderer>();
        m_originColor = m_trailRenderer.startColor;
        m_seq = DOTween.Sequence();
        m_seq.Append(m_material.DOColor(Color.red, 0.3f));
        // Both tweens are kept alive and paused so ChangeColor and BackOriginColor can replay them
        // forward and backward any number of times. With auto-kill on, they would be discarded
        // after their first run.
        m_seq.SetAutoKill(false);
        m_seq.Pause();
        // The tween starts from m_originColor, which at this point is the trail's original colour,
        // so playing it backwards returns the trail there.
        m_tween = DOTween.To(() => m_originColor, x => m_originColor = x, Color.red, 0.3f);
        m_tween.SetAutoKill(false);
        m_tween.Pause();

    }


    // Update is called once per frame
    void Update()
    {
        if (GameData.Instance.m_gameMode == GameData.GameMode.LevelMode)
        {
            // ChangeColor runs every frame while the streak is three or more, except during a
            // bounce, whose fade it would undo; PlayForward on a tween that has already finished
            // leaves it at red.
            if (GameControll.Instance.m_breakForce >= 3 && !m_isBouncing)
            {
                ChangeColor();
            }
            m_trailRenderer.startColor = m_originColor;
            // Once the level is won, the Rigidbody is made kinematic every frame, which freezes
            // the egg in place.
            if (GameControll.Instance.m_isVictory)
            {
                m_rigidbody.isKinematic = true;
            }
        }
        else if (GameData.Instance.m_gameMode == GameData.GameMode.EndlessMode)
        {
            if (EndlessGameCtrl.Instance.m_breakForce >= 3 && !m_isBouncing)
            {
                ChangeColor();
            }
            m_trailRenderer.startColor = m_originColor;
        }

    }

    /// <summary>
    /// Plays both colour tweens toward red; calling it again once they are red has no further
    /// effect.
    /// </summary>
    public void ChangeColor()
    {
        m_seq.PlayForward();
        m_tween.PlayForward();
    }

    /// <summary>
    /// Rewinds both tweens toward the original colours; every bounce calls this first.
    /// </summary>
    public void BackOriginColor()
    {
        m_seq.PlayBackwards();
        m_tween.PlayBackwards();
    }

    /// <summary>
    /// The outcome depends on the collider's name. With a streak of three or more, a sector or
    /// danger hit smashes the segment for +10. Otherwise a sector bounces the egg and a danger
    /// piece ends the game. Colliders with other names do nothing.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        if (GameData.Instance.m_gameMode == GameData.GameMode.LevelMode)
        {
            if (GameControll.Instance.m_breakForce >= 3)
            {
                if (collision.collider.name == "sector" || collision.collider.name == "danger")
                {
                    AudioManger.Instance.OncePlay("clear", 1);

                    GameControll.Instance.m_score += 10;
                    GameControll.Instance.CreatFlutter("+10");

                    // In level mode a smash counts as passing a target; the endless branch has no
                    // such counter.
                    GameControll.Instance.m_curTarget++;

                    // The bounce starts before the segment is cleared, but the streak is only
                    // reset when the bounce's rise completes.
                    Bounce();

                    RemoveItems(collision);
                }
            }
            else if (collision.collider.name == "sector")
            {
                AudioManger.Instance.OncePlay("bounce", 1);
                Bounce();
            }
            else if (collision.collider.name == "danger")
            {
                // Records the failure point as the segment's parent and the segment's height. A
                // danger piece sits either in a "snag" group inside a segment or directly in a
                // segment. For piece→snag→segment→cylinder the code takes parent.parent.parent;
                // for piece→segment→cylinder it takes parent.parent. Both reach the same level of
                // the hierarchy.
                Transform parent = collision.collider.transform.parent;
                if (parent.name == "snag")
                {
                    GameControll.Instance.m_failedCylinder = parent.parent.parent.gameObject;
                    GameControll.Instance.m_failedPos = parent.parent.transform.position.y;
                }
                else
                {
                    GameControll.Instance.m_failedCylinder = parent.parent.gameObject;
                    GameControll.Instance.m_failedPos = parent.transform.position.y;
                }
                GameOver();
                Debug.Log("兄弟，你已经凉了！" + transform.position.y);
            }
        }
        else if(GameData.Instance.m_gameMode == GameData.GameMode.EndlessMode)
        {
            // Same rules as level mode, without the target counter.
            if (EndlessGameCtrl.Instance.m_breakForce >= 3)
            {
                if (collision.collider.name == "sector" || collision.collider.name == "danger")
                {
                    AudioManger.Instance.OncePlay("clear", 1);

                    EndlessGameCtrl.Instance.m_score += 10;
                    EndlessGameCtrl.Instance.CreatFlutter("+10");

                    Bounce();

                    RemoveItems(collision);
                }
            }
            else if (collision.collider.name == "sector")
            {
                AudioManger.Instance.OncePlay("bounce", 1);
                Bounce();
            }
            else if (collision.collider.name == "danger")
            {
                Transform parent = collision.collider.transform.parent;
                if (parent.name == "snag")
                {
                    EndlessGameCtrl.Instance.m_failedCylinder = parent.parent.parent.gameObject;
                    EndlessGameCtrl.Instance.m_failedPos = parent.parent.transform.position.y;
                }
                else
                {
                    EndlessGameCtrl.Instance.m_failedCylinder = parent.parent.gameObject;
                    EndlessGameCtrl.Instance.m_failedPos = parent.transform.position.y;
                }
                GameOver();
                Debug.Log("兄弟，你已经凉了！" + transform.position.y);
            }
        }
    }
    /// <summary>
    /// Raises the egg by m_hight over m_bounceTime with an ease-out, so with the defaults an egg at
    /// y = 5 reaches y = 7.8 after 0.45 s. The colour reverses at once, and setStartSpeed runs when
    /// the rise completes.
    /// </summary>
    private void Bounce()
    {
        m_isBouncing = true;
        if (GameData.Instance.m_gameMode == GameData.GameMode.LevelMode)
        {
            BackOriginColor();
            m_posBounce = transform.position;
            transform.DOMoveY(m_posBounce.y + m_hight, m_bounceTime).SetEase(Ease.OutCubic).OnComplete(setStartSpeed);
        }
        else if(GameData.Instance.m_gameMode == GameData.GameMode.EndlessMode)
        {
            BackOriginColor();
            m_posBounce = transform.position;
            transform.DOMoveY(m_posBounce.y + m_hight, m_bounceTime).SetEase(Ease.OutCubic).OnComplete(setStartSpeed);
        } 
    }

    /// <summary>
    /// Ends a bounce. The streak keeps its value until the rise finishes and is cleared here. The
    /// velocity is then set back to m_startSpeed so the egg falls again at a fixed rate.
    /// </summary>
    private void setStartSpeed()
    {
        if (GameData.Instance.m_gameMode == GameData.GameMode.LevelMode)
        {
            GameControll.Instance.m_breakForce = 0;
        }
        else if (GameData.Instance.m_gameMode == GameData.GameMode.EndlessMode)
        {
            EndlessGameCtrl.Instance.m_breakForce = 0;
        }
        

        m_isBouncing = false;
        m_rigidbody.velocity = new Vector3(0, m_startSpeed, 0);
    }

    /// <summary>
    /// Freezes the egg by making its Rigidbody kinematic, hides the tail, and hands control to the
    /// current mode's controller.
    /// </summary>
    private void GameOver()
    {
        if(GameData.Instance.m_gameMode == GameData.GameMode.LevelMode)
        {
            m_rigidbody.isKinematic = true;
            m_tail.SetActive(false);
            GameControll.Instance.GameOver();
        }
        else if (GameData.Instance.m_gameMode == GameData.GameMode.EndlessMode)
        {
            m_rigidbody.isKinematic = true;
            m_tail.SetActive(false);
            EndlessGameCtrl.Instance.GameOver();
        }
               
    }

    /// <summary>
    /// Undoes GameOver: physics is turned back on and the egg is lifted m_revivePosY above where it
    /// stopped. With the default of 11, an egg frozen at y = -20 restarts at y = -9. The velocity
    /// is left as it is.
    /// </summary>
    public void ReviveGame()
    {
        m_rigidbody.isKinematic = false;
        float x = transform.position.x, y = transform.position.y, z = transform.position.z;
        transform.position = new Vector3(x, y + m_revivePosY, z);
        m_tail.SetActive(true);
    }

    /// <summary>
    /// Clears the segment the egg struck. collision.transform is the struck object; its parent is
    /// either the segment or a "snag" group whose own parent is the segment, so in the snag case
    /// the code steps up once more. The rest matches CliderListener.RemoveItemsWithColor, including
    /// the clear colour lookup and the blast origin at the segment's first child.
    /// </summary>
    private void RemoveItems(Collision collision)
    {
        if (GameData.Instance.m_gameMode == GameData.GameMode.LevelMode)
        {
            Color[] colors = GameControll.Instance.m_colors;
            Color c = colors[GameControll.Instance.m_clearColorID];
            Transform segment = collision.transform.parent;
            if (segment.name == "snag") segment = segment.parent;
            Vector3 origin = segment.GetChild(0).position;
            for (int i = 0; i < segment.childCount; i++)
            {
                Transform t = segment.GetChild(i);
                if (t.name == "danger" || t.name == "sector" || t.name == "snag")
                {

                    if (t.name == "snag")
                    {
                        for (int j = 0; j < t.childCount; j++)
                        {
                            Transform tt = t.GetChild(j);
                            // Each piece gets its own material instance, which fades to the clear
                            // colour over 0.2 s while it flies.
                            tt.GetComponent<Renderer>().material.DOColor(c, 0.2f);

                            DeleteChild(tt, origin);
                        }
                        Destroy(t.gameObject, 0.5f);
                    }
                    else
                    {
                        t.GetComponent<Renderer>().material.DOColor(c, 0.2f);
                        DeleteChild(t, origin);
                    }

                }
                else
                {
                    Destroy(t.gameObject);
                }
            }
        }
        else if(GameData.Instance.m_gameMode == GameData.GameMode.EndlessMode)
        {
            Color[] colors = EndlessGameCtrl.Instance.m_colors;
            Color c = colors[EndlessGameCtrl.Instance.m_clearColorID];
            Transform segment = collision.transform.parent;
            if (segment.name == "snag") segment = segment.parent;
            Vector3 origin = segment.GetChild(0).position;
            for (int i = 0; i < segment.childCount; i++)
            {
                Transform t = segment.GetChild(i);
                if (t.name == "danger" || t.name == "sector" || t.name == "snag")
                {

                    if (t.name == "snag")
                    {
                        for (int j = 0; j < t.childCount; j++)
                        {
                            Transform tt = t.GetChild(j);
                            tt.GetComponent<Renderer>().material.DOColor(c, 0.2f);

                            DeleteChild(tt, origin);
                        }
                        Destroy(t.gameObject, 0.5f);
                    }
                    else
                    {
                        t.GetComponent<Renderer>().material.DOColor(c, 0.2f);
                        DeleteChild(t, origin);
                    }

                }
                else
                {
                    Destroy(t.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Works like CliderListener.DeleteChild. It adds a Rigidbody if one is missing and blasts the
    /// piece from m_breakPointY above the origin. After 0.02 s it moves the piece under GameCamera
    /// and destroys it 0.5 s later.
    /// </summary>
    private void DeleteChild(Transform child, Vector3 origin)
    {
        if (GameData.Instance.m_gameMode == GameData.GameMode.LevelMode)
        {
            if (!child.GetComponent<Rigidbody>()) child.gameObject.AddComponent<Rigidbody>();
            Rigidbody rigidbody = child.GetComponent<Rigidbody>();
            rigidbody.AddExplosionForce(GameControll.Instance.m_bounceForce, new Vector3(origin.x, origin.y + GameControll.Instance.m_breakPointY, origin.z), GameControll.Instance.m_bounceRadius);
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.02f).OnComplete(() =>
            {
                child.SetParent(GameObject.Find("GameCamera").transform);
                // Turning the collider off stops the thrown piece, still named sector or danger,
                // from causing another smash or a game over in OnCollisionEnter.
                child.gameObject.GetComponent<MeshCollider>().enabled = false;
                Destroy(child.gameObject, 0.5f);
            });
        }
        else if(GameData.Instance.m_gameMode == GameData.GameMode.EndlessMode)
        {
            if (!child.GetComponent<Rigidbody>()) child.gameObject.AddComponent<Rigidbody>();
            Rigidbody rigidbody = child.GetComponent<Rigidbody>();
            rigidbody.AddExplosionForce(EndlessGameCtrl.Instance.m_bounceForce, new Vector3(origin.x, origin.y + EndlessGameCtrl.Instance.m_breakPointY, origin.z), EndlessGameCtrl.Instance.m_bounceRadius);
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.02f).OnComplete(() =>
            {
                child.SetParent(GameObject.Find("GameCamera").transform);
                child.gameObject.GetComponent<MeshCollider>().enabled = false;
                Destroy(child.gameObject, 0.5f);
            });
        }
    }
}

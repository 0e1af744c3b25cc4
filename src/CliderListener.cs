/*
 * Handles the egg passing through a trigger on a tower segment: it awards points for the current
 * streak, clears the segment, and advances or ends the level. OnTriggerEnter reads the mode from
 * GameData and then works against either GameControll or EndlessGameCtrl. The m_breakForce streak
 * on that controller decides both the points and which clearing path runs. RemoveItems and
 * RemoveItemsWithColor walk the trigger's parent segment and hand each breakable piece to
 * DeleteChild, which gives it a Rigidbody, blasts it outward and discards it half a second later;
 * other children are destroyed at once.
 */
using DG.Tweening;
using UnityEngine;

public class CliderListener : MonoBehaviour
{
    /// <summary>
    /// Only a collider named "Egg" counts; anything else entering the trigger is ignored. For a
    /// non-negative streak each pass awards min(streak, 3) + 1 points, so a streak of 0 gives +1
    /// and a streak of 5 gives +4. Scoring happens before the streak is incremented, so the points
    /// reflect the streak as it stood before this pass.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        if (GameData.Instance.m_gameMode == GameData.GameMode.LevelMode)
        {
            if (collider.name == "Egg")
            {
                if (GameControll.Instance.m_breakForce == 0)
                {
                    GameControll.Instance.m_score += 1;
                    GameControll.Instance.CreatFlutter("+1");
                }
                else if (GameControll.Instance.m_breakForce == 1)
                {
                    GameControll.Instance.m_score += 2;
                    GameControll.Instance.CreatFlutter("+2");
                }
                else if (GameControll.Instance.m_breakForce == 2)
                {
                    GameControll.Instance.m_score += 3;
                    GameControll.Instance.CreatFlutter("+3");
                }
                else if (GameControll.Instance.m_breakForce >= 3)
                {
                    GameControll.Instance.m_score += 4;
                    GameControll.Instance.CreatFlutter("+4");
                }

                // A streak of three or more tints the pieces in the clear colour before throwing
                // them; below that they are thrown in their own colours.
                if (GameControll.Instance.m_breakForce >= 3)
                {
                    RemoveItemsWithColor();
                }
                else
                {
                    RemoveItems();
                }
                // In level mode the target counter rises on every counted pass, including the
                // final one.
                GameControll.Instance.m_curTarget++;
                // A segment tagged "victory" ends the level instead of extending the streak, so
                // the streak is not incremented on that pass.
                if (transform.tag == "victory")
                {
                    AudioManger.Instance.OncePlay("finsh", 1);
                    GameControll.Instance.Victory();
                }
                else
                {
                    // The streak grows by one for each segment passed without bouncing;
                    // EggMove.setStartSpeed resets it to zero when a bounce ends.
                    GameControll.Instance.m_breakForce++;
                    AudioManger.Instance.OncePlay("pass", 1);
                }

            }
        }
        else if(GameData.Instance.m_gameMode == GameData.GameMode.EndlessMode)
        {
            if (collider.name == "Egg")
            {
                if (EndlessGameCtrl.Instance.m_breakForce == 0)
                {
                    EndlessGameCtrl.Instance.m_score += 1;
                    EndlessGameCtrl.Instance.CreatFlutter("+1");
                }
                else if (EndlessGameCtrl.Instance.m_breakForce == 1)
                {
                    EndlessGameCtrl.Instance.m_score += 2;
                    EndlessGameCtrl.Instance.CreatFlutter("+2");
                }
                else if (EndlessGameCtrl.Instance.m_breakForce == 2)
                {
                    EndlessGameCtrl.Instance.m_score += 3;
                    EndlessGameCtrl.Instance.CreatFlutter("+3");
                }
                else if (EndlessGameCtrl.Instance.m_breakForce >= 3)
                {
                    EndlessGameCtrl.Instance.m_score += 4;
                    EndlessGameCtrl.Instance.CreatFlutter("+4");
                }

                if (EndlessGameCtrl.Instance.m_breakForce >= 3)
                {
                    RemoveItemsWithColor();
                }
                else
                {
                    RemoveItems();
                }
                // Endless mode has no victory segment and no target counter, so every pass extends
                // the streak and plays the pass sound.
                EndlessGameCtrl.Instance.m_breakForce++;
                AudioManger.Instance.OncePlay("pass", 1);
            }
        }
    }

    /// <summary>
    /// Clears the trigger's parent segment without recolouring. The first child's position is read
    /// once, before the loop, and serves as the blast origin for every piece. Indexing up to
    /// childCount works because nothing leaves the segment during the loop: DeleteChild reparents
    /// only after a 0.02 s delay, and Destroy takes effect after the current frame.
    /// </summary>
    private void RemoveItems()
    {
        Transform segment = transform.parent;
        Vector3 origin = segment.GetChild(0).position;
        for (int i = 0; i < segment.childCount; i++)
        {
            Transform t = segment.GetChild(i);
            if (t.name == "danger" || t.name == "sector" || t.name == "snag")
            {

                // A "snag" is a group: each piece inside it is thrown separately, and the group
                // is destroyed half a second later, once DeleteChild has moved its pieces out.
                if (t.name == "snag")
                {
                    for (int j = 0; j < t.childCount; j++)
                    {
                        Transform tt = t.GetChild(j);
                        DeleteChild(tt, origin);
                    }
                    Destroy(t.gameObject, 0.5f);
                }
                else
                {
                    DeleteChild(t, origin);
                }
                   
            }
            else
            {
                // Any other child is removed outright. This can include the trigger's own object
                // if it carries none of the three names.
                Destroy(t.gameObject);
            }
        }
    }


    /// <summary>
    /// Follows the same walk as RemoveItems. First it looks up the clear colour as
    /// m_colors[m_clearColorID] from the current mode's controller, then fades each thrown piece to
    /// it over 0.2 s. The index must lie inside m_colors, or the lookup throws before anything is
    /// removed.
    /// </summary>
    private void RemoveItemsWithColor()
    {
        if (GameData.Instance.m_gameMode == GameData.GameMode.LevelMode)
        {
            Color[] colors = GameControll.Instance.m_colors;
            Color c = colors[GameControll.Instance.m_clearColorID];
            Transform segment = transform.parent;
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
                            // Renderer.material gives this renderer its own material instance, so
                            // only this piece changes colour.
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
        else if (GameData.Instance.m_gameMode == GameData.GameMode.EndlessMode)
        {
            // Endless mode takes the colour table and index from EndlessGameCtrl and otherwise
            // repeats the level-mode walk step for step.
            Color[] colors = EndlessGameCtrl.Instance.m_colors;
            Color c = colors[EndlessGameCtrl.Instance.m_clearColorID];
            Transform segment = transform.parent;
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
    /// Throws one piece out of the segment. A Rigidbody is added only when one is missing. The
    /// explosion centre is the segment origin raised by m_breakPointY, with m_bounceRadius as the
    /// explosion radius.
    /// </summary>
    private void DeleteChild(Transform child, Vector3 origin)
    {
        if (GameData.Instance.m_gameMode == GameData.GameMode.LevelMode)
        {
            if (!child.GetComponent<Rigidbody>()) child.gameObject.AddComponent<Rigidbody>();
            Rigidbody rigidbody = child.GetComponent<Rigidbody>();
            // For example, with the first child at y = 4 and m_breakPointY = 1, the blast comes
            // from y = 5, straight above it.
            rigidbody.AddExplosionForce(GameControll.Instance.m_bounceForce, new Vector3(origin.x, origin.y + GameControll.Instance.m_breakPointY, origin.z), GameControll.Instance.m_bounceRadius);
            Sequence seq = DOTween.Sequence();
            // The piece stays in the segment for 0.02 s, which keeps the caller's child list
            // stable. It is then moved under the object named GameCamera, which must exist in the
            // scene or Find returns null, and destroyed 0.5 s later.
            seq.AppendInterval(0.02f).OnComplete(() =>
            {
                child.SetParent(GameObject.Find("GameCamera").transform);
                // With its collider off, a thrown piece still named sector or danger can no longer
                // set off EggMove's name-based collision checks.
                child.gameObject.GetComponent<MeshCollider>().enabled = false;
                Destroy(child.gameObject, 0.5f);
            });
        }
        else if(GameData.Instance.m_gameMode == GameData.GameMode.EndlessMode)
        {
            // Endless mode repeats the same steps using EndlessGameCtrl's force, height offset and
            // radius.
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

/*
 * When the egg enters this trigger, it moves the other tagged cylinder down by twice the cylinder
 * distance so it sits below the current one. It then attaches a fresh move sign to that cylinder,
 * has the active mode's controller refill it and destroys itself. Level mode and endless mode run
 * the same steps against GameControll or EndlessGameCtrl.
 */
using UnityEngine;

public class MoveSign : MonoBehaviour
{
    private void OnTriggerEnter(Collider collider)
    {
        if (GameData.Instance.m_gameMode == GameData.GameMode.LevelMode)
        {
            if (collider.name == "Egg")
            {
                GameObject cylinder = null;
                // The partner is chosen by this sign's parent tag; if the parent has neither tag,
                // nothing happens.
                if (transform.parent.tag == "Cylinder0")
                {
                    cylinder = GameObject.FindGameObjectWithTag("Cylinder1");
                }
                else if (transform.parent.tag == "Cylinder1")
                {
                    cylinder = GameObject.FindGameObjectWithTag("Cylinder0");
                }
                if (cylinder)
                {
                    float posY = cylinder.transform.position.y;
                    // Example: Cylinder1 at 28 with a distance of 28 moves to -28, one distance
                    // below Cylinder0 at 0.
                    posY -= GameControll.Instance.m_cylinderDistance * 2;
                    cylinder.transform.position = new Vector3(0, posY, 0);
                    float signPosY = GameControll.Instance.m_moveSign.transform.position.y;
                    // Adds the prefab's own Y to the new base, so the sign sits at the same
                    // relative height on each cylinder.
                    GameObject moveSign = Instantiate(GameControll.Instance.m_moveSign, new Vector3(0, signPosY + posY, 0), Quaternion.Euler(new Vector3(-90, 0, 0)));
                    moveSign.transform.SetParent(cylinder.transform);
                    // The new sign's name ends in "(Clone)", which the refill skips when clearing,
                    // so it survives.
                    GameControll.Instance.CreateItemsToCylinder(cylinder.tag);
                    // Each sign fires once; the one just placed takes over for the next pass.
                    Destroy(gameObject);
                }
            }
        }
        else if (GameData.Instance.m_gameMode == GameData.GameMode.EndlessMode)
        {
            if (collider.name == "Egg")
            {
                GameObject cylinder = null;
                if (transform.parent.tag == "Cylinder0")
                {
                    cylinder = GameObject.FindGameObjectWithTag("Cylinder1");
                }
                else if (transform.parent.tag == "Cylinder1")
                {
                    cylinder = GameObject.FindGameObjectWithTag("Cylinder0");
                }
                if (cylinder)
                {
                    float posY = cylinder.transform.position.y;
                    posY -= EndlessGameCtrl.Instance.m_cylinderDistance * 2;
                    cylinder.transform.position = new Vector3(0, posY, 0);
                    float signPosY = EndlessGameCtrl.Instance.m_moveSign.transform.position.y;
                    GameObject moveSign = Instantiate(EndlessGameCtrl.Instance.m_moveSign, new Vector3(0, signPosY + posY, 0), Quaternion.Euler(new Vector3(-90, 0, 0)));
                    moveSign.transform.SetParent(cylinder.transform);
                    EndlessGameCtrl.Instance.CreateItemsToCylinder(cylinder.tag);
                    Destroy(gameObject);
                }
            }
        }
    }
}

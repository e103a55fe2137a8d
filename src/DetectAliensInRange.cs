using UnityEngine;

/// <summary>
/// Turns enemies inside its trigger hostile on first contact and then switches itself off.
/// </summary>
public class DetectAliensInRange : MonoBehaviour
{
    int enemyCountInRange = 0;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Enemy"))
        {
            enemyCountInRange++;      
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Enemy"))
        {
            // The loop sets the same collider each pass; enemies counted on entry but not yet in
            // Stay are not converted before the object deactivates.
            while (enemyCountInRange > 0)
            {
                EnemyStateMachine aEnemy = other.gameObject.GetComponent<EnemyStateMachine>();
                aEnemy._subType = EnemyStateMachine.SubType.Hostile;
                enemyCountInRange--;   
            }
            if (enemyCountInRange <= 0)
            {
                // Deactivation also ends trigger callbacks, so this runs once until the object is
                // re-enabled.
                this.gameObject.SetActive(false);
            }
        }
    }
}

/*
 * Turns enemies that entered this trigger hostile and then switches itself off. OnTriggerEnter2D
 * collects enemy colliders, and the first stay callback from an enemy converts all collected ones
 * at once.
 */
using System.Collections.Generic;
using UnityEngine;

public class DetectAliensInRange : MonoBehaviour
{
    int enemyCountInRange = 0;
    List<Collider2D> enemiesInRange = new List<Collider2D>();

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Enemy"))
        {
            enemiesInRange.Add(other);
            enemyCountInRange++;      
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Enemy"))
        {
            // The loop converts every enemy counted on entry before the object deactivates.
            while (enemyCountInRange > 0)
            {
                // Walks the list from the end, so with three entries it converts indices 2, 1 and
                // 0; the count then reaches zero, so the object is always deactivated afterwards.
                EnemyStateMachine aEnemy = enemiesInRange[enemyCountInRange - 1].gameObject.GetComponent<EnemyStateMachine>();
                aEnemy._subType = EnemyStateMachine.SubType.Hostile;
                enemyCountInRange--;   
            }
            enemiesInRange.Clear();
            if (enemyCountInRange <= 0)
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}

/*
 * Animates a phaser shot as a two-point LineRenderer whose end point grows along x from a source
 * position to a destination position. FirePhaser reads both positions from the PhaserProperty on
 * the beam's parent and picks the player or enemy pair. SetPhaserProperty then collapses the beam
 * to the source and starts one of two coroutines. Each coroutine places the start and end
 * particles, then moves the end point every frame at phaserBeamSpeed and clamps it at the
 * destination; the enemy shot first waits phaserLifeTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AMPhaserAnimationHandler : MonoBehaviour
{
    #region Private Variables

    private Vector3 sourcePositionOfPhaser;
    private Vector3 destinationPositionOfPhaser;
    
    private LineRenderer phaserBeam;
    private PhaserProperty currentPhaser;

    #endregion
    #region Public Variables

    public int phaserBeamSpeed;
    public int phaserBeamKlingonSpeed;
    public Vector3[] playerSidePhaserPositions;
    public Vector3[] enemySidePhaserPositions;

    #endregion
    #region Public Function

    public void FirePhaser(LineRenderer phaserBeam, bool isPlayerShooting = true) {

        this.phaserBeam = phaserBeam;
        
        // With world space off, the positions are read in the beam's local space.
        this.phaserBeam.useWorldSpace = false;
        currentPhaser = this.phaserBeam.transform.parent.GetComponent<PhaserProperty>();

        playerSidePhaserPositions = currentPhaser.playerSidePhaserPositions;
        enemySidePhaserPositions = currentPhaser.enemySidePhaserPositions;

        // Index 0 is the source and index 1 the destination, so each array needs at least two
        // entries.
        sourcePositionOfPhaser = (isPlayerShooting) ? playerSidePhaserPositions[0] : enemySidePhaserPositions[0];
        destinationPositionOfPhaser = (isPlayerShooting) ? playerSidePhaserPositions[1] : enemySidePhaserPositions[1];

        SetPhaserProperty((isPlayerShooting) ? PlayerToEnemyPhaserAnimation() : EnemyToPlayerPhaserAnimation());
    }
    #endregion
    #region Private Function

    private void SetPhaserProperty(IEnumerator PhaserAnimation) {

        // Both points start at the source, so the beam begins with zero length and grows from
        // there.
        phaserBeam.SetPosition(0, sourcePositionOfPhaser);
        phaserBeam.SetPosition(1, sourcePositionOfPhaser);
        StartCoroutine(PhaserAnimation);
    }

    #region Phaser Animations
    
    private IEnumerator PlayerToEnemyPhaserAnimation() {
        
        // For a Talosian enemy the end particle offset is negated, e.g. pos (2,0,0) becomes
        // (-2,0,0).
        int directionFactor = 1;
        if (EnemyManager.Instance()._currentEnemyObj != null) {
            if (EnemyManager.Instance()._currentEnemyObj.GetComponent<EnemyStateMachine>()._enemyRaceType == EnemyStateMachine.RaceType.Talosian)
                directionFactor = -1;
        }

        SetPhaserParticleProperty(currentPhaser.phaserStartParticle.particleEffect, false, currentPhaser.phaserStartParticle.pos);
        SetPhaserParticleProperty(currentPhaser.phaserEndParticle.particleEffect, true, currentPhaser.phaserEndParticle.pos * directionFactor);

        // The player beam grows toward positive x; the clamp sets x exactly to the destination,
        // which ends this loop.
        while (phaserBeam.GetPosition(1).x < destinationPositionOfPhaser.x) {

            if (phaserBeam != null) {
                PhaserTravelFromSourceToDest(true);
            }
            yield return null;
        }
    }

    private IEnumerator EnemyToPlayerPhaserAnimation() {

        SetPhaserParticleProperty(currentPhaser.phaserStartParticle.particleEffect, false, currentPhaser.phaserStartParticle.pos);
        SetPhaserParticleProperty(currentPhaser.phaserEndParticle.particleEffect, true, currentPhaser.phaserEndParticle.pos);

        yield return new WaitForSeconds(currentPhaser.phaserLifeTime);

        // The enemy beam grows toward negative x and stops the same way.
        while (phaserBeam.GetPosition(1).x > destinationPositionOfPhaser.x) {

            if (phaserBeam != null) {
                PhaserTravelFromSourceToDest(false);
            }
            yield return null;
        }
    }

    private void PhaserTravelFromSourceToDest(bool isPlayerShooting) {

        // With speed 10 and deltaTime 0.02, x moves 0.2 per frame; y and z stay at the source
        // values.
        phaserBeam.SetPosition(1, new Vector3(phaserBeam.GetPosition(1).x +
            (Time.deltaTime * phaserBeamSpeed* (isPlayerShooting ? 1 : -1)), sourcePositionOfPhaser.y, sourcePositionOfPhaser.z));
        ClampPhaserLengthToMax(phaserBeam.GetPosition(1).x, isPlayerShooting);
    }

    private void ClampPhaserLengthToMax(float targetPosX, bool isPlayerShooting) {
        
        // With destination x 5, a step from 4.9 to 5.1 is set back to 5.
        if (isPlayerShooting ? targetPosX > destinationPositionOfPhaser.x : targetPosX < destinationPositionOfPhaser.x) {
            phaserBeam.SetPosition(1, new Vector3(destinationPositionOfPhaser.x, sourcePositionOfPhaser.y, sourcePositionOfPhaser.z));
        }
    }

    /// <summary>
    /// Only the end particle is moved; both particles are shrunk to 0.05 and drawn on the
    /// Foreground layer.
    /// </summary>
    private void SetPhaserParticleProperty(GameObject particleObj, bool setTargetPos, Vector3 targetPos) {

        var phaserRenderer = particleObj.GetComponent<ParticleSystemRenderer>();

        phaserRenderer.sortingLayerName = "Foreground";
        phaserRenderer.transform.localScale = new Vector3(0.05f, 0.05f, 0.05f);

        if (setTargetPos) {
            phaserRenderer.transform.localPosition = targetPos;
        }
    }
    #endregion
    #endregion
}

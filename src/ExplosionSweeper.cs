/*
 * Destroys its game object when its particle system stops, or after secondsToWaitToForceCleanup
 * seconds of playing, whichever comes first.
 */
using UnityEngine;

public class ExplosionSweeper : MonoBehaviour {

    private float secondsRemaining;
    public float secondsToWaitToForceCleanup = 10.0f;

    private void Start() {
        this.secondsRemaining = this.secondsToWaitToForceCleanup;
    }

    private void Update() {
        if (this.gameObject.particleSystem.isPlaying) {
            this.secondsRemaining -= Time.deltaTime;
            // The check is strictly below zero, so with 10 seconds the object survives until the
            // summed frame times exceed 10.
            if (this.secondsRemaining < 0.0f) {
                Destroy(this.gameObject);
            }
        } else {
            Destroy(this.gameObject);
        }
    }
}

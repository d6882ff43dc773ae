using UnityEngine;
using System.Collections;

namespace PolygonArsenal
{
    public class PolygonLoopScript : MonoBehaviour
    {

        //===============================================================================
        //-- PUBLIC VARIABLES -------------------------------------------------------
        //===============================================================================

        //-- EFFECT PLAYER --

        //-- Stores the effect and manipulates the transform components of the GameObject effect 
        public GameObject chosenEffect;

        //-- TIMER --

        //-- The amount of time to wait between loops
        public float loopTimeLimit = 2.0f;


        private void Start()
        {
            PlayEffect();
        }
        
        //-- START LOOP --
        public void PlayEffect()
        {
            // The string overload lets StopCoroutine("EffectLoop") end the loop. Each extra
            // PlayEffect call starts another parallel loop.
            StartCoroutine("EffectLoop");
        }


        //-- COROUTINES ( For looping the particle effect ) --

        IEnumerator EffectLoop()
        {
            //-- Instantiate the effect as a GameObject --
            GameObject effectPlayer = Instantiate(chosenEffect);

            //-- Set the position of the effect object equal to the position of this Game Object
            effectPlayer.transform.position = transform.position;

            // Scaled time, so each instance lives loopTimeLimit seconds of game time, and the loop
            // stalls while the time scale is zero.
            yield return new WaitForSeconds(loopTimeLimit);

            //-- Delete old GameObject --
            Destroy(effectPlayer);

            //-- Loop again ( repeat this coroutine ) --
            PlayEffect();
        }
    }
}

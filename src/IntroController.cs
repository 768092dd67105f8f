/*
 * Plays all the PlayerEffect objects forward or in reverse. When the intro ends, it tells gameplay
 * and reverses the effects fxEndDelay seconds later.
 */
using UnityEngine;

public class IntroController : MonoBehaviour
{
    public PELSADEX_GameBehaviour_ART gameplay;
    public PlayerEffect[] effects;
    public float fxEndDelay = 1f;


    public void PlayEffects()
    {
        foreach (var effect in effects)
        {
            effect.PlayEffectForward();
        }
    }

    public void StopEffects()
    {
        foreach (var effect in effects)
        {
            effect.PlayEffectReverse();
        }
    }


    public void OnIntroDone()
    {
        gameplay.OnIntroDone();
        // The method is named by string, so renaming StopEffects breaks this call.
        Invoke("StopEffects", fxEndDelay);
    }

}

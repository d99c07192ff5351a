/*
 * Plays this object's ParticleSystem whenever PlayerController raises SmokeTriggerEvent with a
 * name equal to eventName.
 */
using UnityEngine;

public class TriggerParticles : MonoBehaviour
{
    public string eventName;
    private ParticleSystem pSystem;

    private void Start()
    {
        pSystem = GetComponent<ParticleSystem>();
        PlayerController.SmokeTriggerEvent += TriggerParticle;
    }

    private void TriggerParticle(PlayerController playerController, string emittedEventName)
    {
        if(emittedEventName == eventName)
        {
            pSystem.Play();
        }
    }

    private void Update()
    {
        
    }
}

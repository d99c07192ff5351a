using UnityEngine;

// Marks what the player can possess.
public class InteractableObject : MonoBehaviour
{
}

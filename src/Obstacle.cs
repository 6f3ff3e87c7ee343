using UnityEngine;

/// <summary>
/// Sits on the parent of the colliders tagged "Obstacle"; hiding it hides them, so it cannot hit again.
/// </summary>
public class Obstacle : MonoBehaviour
{
    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}

using System.Collections.Generic;
using UnityEngine;

// This class simpply hold informaiton abiout a particular obstacle pattern
// used by ObstacleManager class to reset, activate and deactivate patterns
public class ObstaclePattern : MonoBehaviour
{
    
    public List<Obstacle> obstacles = new List<Obstacle>();
    private Vector3 _basePos;

    void Awake()
    {
        // Captured once so Reset can return the pattern to where it was placed in the scene after
        // the manager has moved it upward.
        _basePos = transform.localPosition;
    }

    public void ActivatePattern()
    {
        obstacles.ForEach(o=>o.Activate());
    }

    public void DeactivatePattern()
    {
        obstacles.ForEach(o=>o.Deactivate());
    }

    public void Reset()
    {
        transform.localPosition = _basePos;
        DeactivatePattern();
    }




}

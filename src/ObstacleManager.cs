/*
 * Spins this object and the cylinder around the vertical axis while a game runs, and recycles
 * obstacle patterns as the player climbs. CancelGame zeroes gameSpeed, resets the transforms,
 * resets the current patterns and rebuilds the list from initialPatterns. StartGame sets a nonzero
 * gameSpeed, so Update starts rotating. Each time the player passes nextCheckPoint, Update moves
 * the front pattern above the last one and re-activates it. ApplyProgression sets rotationSpeed,
 * and SkinManager events swap which transform is tracked as the player.
 */
using System.Collections.Generic;
using UnityEngine;

// manager of all oabstacles in the game
public class ObstacleManager : MonoBehaviour, IProgressionObject
{
    
    public Transform cameraPivot;
    public Transform cylinder;
    public Transform player;
    private float rotationSpeed = 10f;
    public List<ObstaclePattern> patterns = new List<ObstaclePattern>();
    public List<ObstaclePattern> initialPatterns = new List<ObstaclePattern>();
    public int nextCheckPoint = 10;
    public float startSpeed = 8;
    public float endSpeed = 20;
    /// <summary>
    /// Multiplies every rotation in Update, so a value of zero freezes the spin without touching
    /// rotationSpeed.
    /// </summary>
    private float gameSpeed;

    private void Awake(){
        SkinManager.onSkinChanged += OnSkinChanged;
    }

    void Start()
    {
        // Starting through CancelGame puts the scene in the same reset state it returns to after a
        // cancelled game.
        CancelGame();
    }

    void OnSkinChanged(GameObject skin){
        player = skin.transform;
    }

    public void StartGame()
    {
        gameSpeed = 7f;
    }

    public void CancelGame()
    {
        gameSpeed = 0f;

        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        cylinder.rotation = Quaternion.identity;

        nextCheckPoint = 30;

        // Each pattern is reset to its base local position and deactivated before the list is
        // replaced, so recycled patterns don't keep their moved positions.
        patterns.ForEach(o=> o.Reset());
        patterns.Clear();
        patterns = new List<ObstaclePattern>();

        foreach(var pattern in initialPatterns){
            patterns.Add(pattern);
        }

        // Needs at least four initial patterns; pattern 0 stays inactive until it is recycled.
        patterns[1].ActivatePattern();
        patterns[2].ActivatePattern();
        patterns[3].ActivatePattern();
    }

    
    public void OnGameOver()
    {
        gameSpeed = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        // Degrees per second equal rotationSpeed times gameSpeed, for example 10 × 7 = 70.
        transform.Rotate(Vector3.up * rotationSpeed * Time.deltaTime * gameSpeed);
        cylinder.Rotate(Vector3.up * rotationSpeed * Time.deltaTime * gameSpeed);
        
        if(player.transform.position.y > nextCheckPoint){

            var p = patterns[0];

            // If the last pattern sits at y = 100, the recycled one is placed at y = 150, keeping
            // a 50-unit spacing that matches the checkpoint step.
            p.transform.position = new Vector3(0, patterns[patterns.Count-1].transform.position.y + 50, 0);
            // Keeps the new local height but zeroes local x and z, so the pattern stays centred on
            // its parent.
            p.transform.localPosition = new Vector3(0, p.transform.localPosition.y, 0);

            nextCheckPoint += 50;

            patterns.RemoveAt(0);
            patterns.Add(p);
            p.ActivatePattern();
        }
 
    }

    public void ApplyProgression(float progression, int sesionTime)
    {
        float interval = endSpeed - startSpeed;
        
        // With the defaults 8 and 20, a progression of 0.5 gives 8 + 0.5 × 12 = 14.
        rotationSpeed = startSpeed + progression*interval;

    }

    private void OnDestroy(){
        SkinManager.onSkinChanged -= OnSkinChanged;
    }


}

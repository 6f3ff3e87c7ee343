/*
 * Opens an external web page when this object's collider is clicked.
 */
using UnityEngine;

public class VinylButton : MonoBehaviour
{
    void OnMouseDown()
    {
        Application.OpenURL("https://band.example/album/sample-album");
    }
}

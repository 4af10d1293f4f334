using UnityEngine;

public class LoadingCamera : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // Starts at the camera position that Refrigerator kept, so the view does not jump when
        // this scene loads.
        transform.position = Refrigerator.Instance.previousCameraPos;
    }

    // Update is called once per frame
    void Update()
    {

    }
}

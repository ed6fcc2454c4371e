using UnityEngine;

public class RotObject : MonoBehaviour {
    public float Speed;

    // Update is called once per frame
    void Update()
    {
        // Scaling by deltaTime makes Speed a per-second rate, independent of frame rate.
        gameObject.transform.AddLocalEulerAnglesZ(Time.deltaTime * Speed);
    }
}

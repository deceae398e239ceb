/*
 * Flashes a mesh's material color between white and effectColor a set number of times after a fast
 * enough hit. A collision sets a half-step counter. Update then alternates two fades: toward
 * effectColor while the counter is a whole number, and back to white while it ends in .5. Each
 * time an end color is reached, 0.5 is taken off the counter.
 */
using UnityEngine;

public class HitMaterialEffect : MonoBehaviour
{
    public Color effectColor = Color.white;
    public int winkleTime = 3;
    public float playVelocity = 0;
    public float speed = 0;

    private float currentWingleTime = 0;

    private Material material;

    void Awake()
    {
        // Reading renderer.material gives this object its own material instance, so the flashes
        // stay on this object and do not reach others that share the material.
        material = GetComponent<MeshRenderer>().material;
    }

    void Update()
    {
        if (currentWingleTime <= 0) { return; }

        // hit color
        Color current = material.GetColor("_Color");
        if( current != effectColor && (currentWingleTime) == (int)currentWingleTime)
        {
            material.SetColor("_Color", Color.Lerp(current, effectColor, Time.deltaTime * speed));
        }

        current = material.GetColor("_Color");
        if(current == effectColor)
        {
            // Example: winkleTime 3 steps through 3, 2.5, 2, 1.5, 1, 0.5 and 0, which gives three
            // flashes before Update starts returning early.
            currentWingleTime -= 0.5f;
        }

        // origine color
        if (current != Color.white && (int)(currentWingleTime) == currentWingleTime - 0.5f)
        {
            material.SetColor("_Color", Color.Lerp(current, Color.white, Time.deltaTime * speed));
        }

        current = material.GetColor("_Color");
        if (current == Color.white)
        {
            currentWingleTime -= 0.5f;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only objects on layer 19 count. They must carry a Rigidbody whose speed exceeds
        // playVelocity, and each such hit restarts the count.
        if(collision.gameObject.layer == 19)
        {
            if(collision.gameObject.GetComponent<Rigidbody>().velocity.magnitude > playVelocity)
            { currentWingleTime = winkleTime; }
        }
    }
}

/*
 * While the left mouse button is held, this plays the spray particles. Each frame it raises the
 * paint value of every Statue-tagged collider within distance that lies in a cone around the
 * object's right axis. Releasing the button stops the particles.
 */
using UnityEngine;

public class SprayPaint : MonoBehaviour
{
    private ParticleSystem spray;
    [SerializeField]
    private float distance;
    [SerializeField]
    private float coneAngle;
    bool fire1;
    void Start()
    {
        spray = transform.Find("Spray").GetComponent<ParticleSystem>();
    }

    void Update()
    {
        fire1 = Input.GetMouseButton(0);

        if (fire1)
        {
            spray.Play();

            Collider[] paintInFront = Physics.OverlapSphere(transform.position, distance);
            if (paintInFront.Length != 0)
            {
                foreach (Collider col in paintInFront)
                {
                    if (col.transform.tag == "Statue")
                    {
                        Vector3 colDir = (col.transform.position - transform.position).normalized;
                        // coneAngle is compared with a dot product, so it acts as a cosine: 0.9
                        // admits about 26° around transform.right.
                        if (Vector3.Dot(transform.right, colDir ) > coneAngle)
                        {
                            // Adds only while the value is below 1, so it can end slightly above
                            // 1, for example 0.95 + 0.1 = 1.05.
                            if (col.transform.GetComponent<Transformable>().value < 1)
                            {
                                col.transform.GetComponent<Transformable>().value += col.transform.GetComponent<Transformable>().concentration;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            spray.Stop();
        }
    }
}

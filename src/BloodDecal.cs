/*
 * Blood mark that records when it appeared, takes its size from the spawner, and shrinks under
 * repeated Clean calls until it destroys itself.
 */
using UnityEngine;

public class BloodDecal : MonoBehaviour
{
    private Material _matInstance;
    private float _scale;
    public float SpawnTime;
    private float cleanProgress;

    void Start()
    {
        _matInstance = GetComponent<Renderer>().material; // This INSTANTIATES on first call
        SpawnTime = Time.time;
    }
    void Update()
    {
    }

    public void SetScale(float scale)
    {
        _scale = scale;
        transform.localScale = Vector3.one * _scale;
    }

    public void Clean(float cleanPower = 1f)
    {
        cleanProgress += cleanPower * Time.deltaTime;
        // Progress builds at cleanPower per second. At power 4, a decal of scale 3 reaches scale 2
        // after 0.125 s and is destroyed at 0.25 s.
        transform.localScale = Vector3.one * Mathf.Lerp(_scale, 1f, cleanProgress);
        if (cleanProgress >= 1f)
        {
            Destroy(gameObject);
        }
    }
}

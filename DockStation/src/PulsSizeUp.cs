/*
 * Gives a transform one pulse: the scale jumps to pulsSize times normal and shrinks back over
 * timeBack, then the component removes itself. A second copy added mid-pulse takes the first
 * copy's normal size and destroys it, so repeated pulses don't enlarge the base size.
 */
using UnityEngine;

public class PulsSizeUp : MonoBehaviour
{
    public float time = 0;
    Vector3 bigSize;
    public float pulsSize = 1.2f;
    public float timeBack = 0.5f;
    public Vector3 normlSize = Vector3.one;

    public float totalTime
    {
        get { return timeBack; }
    }

    void Awake()
    {
        var comps = GetComponents<PulsSizeUp>();
        PulsSizeUp _otherComp = null;
        foreach (var comp in comps)
            if (comp != this) _otherComp = comp;

        if (_otherComp)
        {
            // The older copy's normlSize is the true size, whereas localScale read mid-pulse would
            // already be enlarged.
            if (_otherComp.normlSize != Vector3.zero) normlSize = _otherComp.normlSize;
            Destroy(_otherComp);
        }
        else
        {
            normlSize = transform.localScale;
        }
        bigSize = normlSize * pulsSize;
    }

    // Update is called once per frame
    void Update()
    {
        time += Time.deltaTime;
        // Example: normal size 1, pulsSize 1.2 and timeBack 0.5 give a scale of 1.1 at time 0.25.
        transform.localScale = Vector3.Lerp(bigSize, normlSize, time / timeBack);
        if (time >= timeBack)
        {
            bigSize = normlSize;
            Destroy(this);
        }
    }
}

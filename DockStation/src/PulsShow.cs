/*
 * Plays a popup animation and then destroys its object. The scale grows from zero along curveUp
 * during timeShow, then after timeStay every child image and text fades out over timeHide.
 * totalTime tells callers how long the whole run takes.
 */
using UnityEngine;
using UnityEngine.UI;

public class PulsShow : MonoBehaviour
{
    private float time = 0;
    public AnimationCurve curveUp;
    private Vector3 normtSize;
    public Image[] img;
    public Text[] txt;
    public Text txtValue;
    public Text txtValue_2;

    public float timeShow = 1;
    public float timeStay = 5;
    public float timeHide = 3;
    Color c = Color.white;

    public float totalTime
    {
        get { return timeShow + timeStay + timeHide; }
    }

	void Awake()
	{
       
        normtSize = transform.localScale;
        // The editor scale is kept as the end size, and the popup starts hidden at zero.
        transform.localScale = Vector3.zero;
        img = GetComponentsInChildren<Image>();
        txt = GetComponentsInChildren<Text>();
        
	}

	// Update is called once per frame
	void Update ()
	{
        time += Time.deltaTime;
        if (time <= timeShow)
        {
            // LerpUnclamped lets the curve overshoot the end size.
            transform.localScale = Vector3.LerpUnclamped(Vector3.zero, normtSize, curveUp.Evaluate(time / timeShow));
        }

        if (time <= timeShow + timeStay + timeHide)
        {
            // Before timeShow + timeStay the fraction is negative and Lerp clamps alpha to 1; with
            // show 1, stay 5 and hide 3, time 7.5 gives 1.5/3 = 0.5. Every element is set to white
            // with this alpha, replacing its own colour.
            c.a = Mathf.Lerp(1, 0, (time - timeShow - timeStay) / timeHide);
            foreach (var im in img)
                if (im) im.color = c;
            foreach (var t in txt)
                if (t) t.color = c;
        }

        if (time >= timeShow + timeStay + timeHide)
        {
            Destroy(gameObject);
        }
	}
}

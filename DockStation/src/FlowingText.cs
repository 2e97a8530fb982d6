/*
 * Floats a text element upward by height over timeShown plus timeHide seconds and fades it out
 * during the last timeHide seconds, then destroys the object. Position follows curvUp over the
 * whole time, and alpha follows curvHide over the fade.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Класс плавающих текстов
/// </summary>
[RequireComponent(typeof(Text))]
public class FlowingText : MonoBehaviour
{
	public Text txt;
	Color textColor;
	public float timeShown = 2;
	public float timeHide = 3;
	float timeUp;
	public float totalTime { get { return timeUp; } }
	public float height = 20;
	public AnimationCurve curvUp;
	public AnimationCurve curvHide;
	Vector2 startPos;
	Vector2 endPos;
	float t;

	private void Awake()
	{
		txt = GetComponent<Text>();
		timeUp = timeShown + timeHide;
		textColor = txt.color;
		startPos = txt.rectTransform.localPosition;
		endPos = startPos + Vector2.up * height;
	}

	private void OnDisable()
	{
		// Disabling the object also destroys it, so it cannot be shown again by reactivating it.
		Destroy(gameObject);
	}

	void Update()
	{
		t += Time.deltaTime;
		txt.rectTransform.localPosition = Vector2.Lerp(startPos, endPos, curvUp.Evaluate(Mathf.Clamp01(t / timeUp)));

		if (t >= timeShown)
		{
			textColor.a = curvHide.Evaluate(Mathf.Clamp01((t - timeShown) / timeHide));
			txt.color = textColor;
		}

		if (t > timeUp)
			Destroy(gameObject);
	}
}

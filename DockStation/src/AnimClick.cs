/*
 * Shrinks an object to scaleDown while a pointer is pressed on it and sets scaleUp on release, so
 * an object that started at another scale ends at scaleUp.
 */
using UnityEngine;
using UnityEngine.EventSystems;
/// <summary>
/// класс, анимироущий обекты при нажатии на них в игре
/// использует методы Pointer`а, поэоучможно он сработает только
/// для объектов с вешним канвасом
/// </summary>
public class AnimClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public Vector3 scaleDown = new Vector3(0.8f, 0.8f, 1.0f);
	public Vector3 scaleUp = new Vector3(1.0f, 1.0f, 1.0f);
	public void OnPointerDown(PointerEventData ped)
	{
		transform.localScale = scaleDown;
	}
	public void OnPointerUp(PointerEventData ped)
	{
		transform.localScale = scaleUp;
	}
}

/*
 * Paints every listed renderer of a car with the material of its team.
 */
using UnityEngine;

public class MGame_CarsFootball_TeamUnit : MonoBehaviour
{
	[SerializeField]
	[Header("Какие элементы нужно красить:")]
	MeshRenderer[] bodyPartsForPainting;

	public void SetTeamSkinmaterial (Material mat)
	{
		foreach (var item in bodyPartsForPainting) {
			item.material = mat;
		}
	}
}

/*
 * Runs a car-football match as a screen-driven module: each screen switch starts a loading,
 * gameplay or timeout coroutine. Loading picks the player's team and seat, clears old objects,
 * shows an interstitial, spawns ball and cars, then switches to the game screen. Gameplay records
 * the start time and releases the AI cars after a countdown, while FixedUpdate counts the match
 * time down from that start and switches to the timeout screen at zero. A goal reported by the
 * ball updates the score and respawns everything. The ball, the cars, the score and gameTime are
 * shared by all these steps.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MGame_CarsFootball : MGame
{
	[System.Serializable]
	public struct TeamPosition
	{
		public Transform[] startPosition;
	}
	[SerializeField]
	public GameObject screenLoading;
	[SerializeField]
	public GameObject screenTimeout;
	[Header("Prefabs:")]
	[SerializeField]
	GameObject prefCarAI;
	[Header("Prefabs:")]
	[SerializeField]
	GameObject prefCarPlayer;
	[Header("Prefabs:")]
	[SerializeField]
	GameObject prefBall;
	[SerializeField]
	[Header("AI car team start positions:")]
	TeamPosition[] teamPositions;
	[Header("Team atributes:")]
	[SerializeField]
	Material[] teamAtribute;
	int curPlayerTeam;
	int curPlayerPosIndex;
	[Header("Ball start position:")]
	[SerializeField]
	Transform posStartBall;
	SmoothCameraWithBumper cameraFollow;
	[SerializeField]
	Speedometr speedometr;

	GameObject ball;
	CarController carPlayer;
	List<CarAIControl> lstCarAI = new List<CarAIControl>();
	[SerializeField]
	[Header("Timer:")]
	Text txtTimer;
	float gameTime;
	[SerializeField]
	float timeout = 300f;
	[SerializeField]
	Text txtScore;
	[SerializeField]
	Text txtGoal;
	/// <summary>
	/// One goal count per team, sized and zeroed in TryDetermPlayerTeam.
	/// </summary>
	int[] score;
	[SerializeField]
	[Header("Index of team for Player: (out of range – random)")]
	int indexOfPlayerTeam = -1;
	[SerializeField]
	[Header("Index of position for Player in team: (out of range – random)")]
	int IndexOfPlayerPosition = -1;


	[SerializeField]
	[Header("Sounds:")]
	AudioSource asMusic;
	[SerializeField]
	AudioClip acWhistle;
	[SerializeField]
	AudioClip[] acGoal;
	[SerializeField]
	AudioClip acCrowd;

	protected override bool Initialization ()
	{
		bool result = base.Initialization ();

		// `&=` is not short-circuiting, so the team is picked even when base initialization fails.
		result &= TryDetermPlayerTeam ();

		cameraFollow = FindObjectOfType<SmoothCameraWithBumper> ();

		if (speedometr == null){
			speedometr = FindObjectOfType<Speedometr> ();
		}
		return result;
	}

	public override void LaunchModule ()
	{
		base.LaunchModule ();
	}


	protected override void ScreenSwiched (MScreensSwitcher.ScreenSet screen)
	{
		base.ScreenSwiched (screen);

		// Music plays only on screen index 0, the screen the back button returns to.
		if (screen.index == 0) {
			asMusic.Play ();
		} else{
			asMusic.Stop ();
		}
		if (screenLoading && screen.gameObject == screenLoading) {
			StartLoadingStage ();
			return;
		}
		if (screenGame && screen.gameObject == screenGame) {
			StartGameplay ();
			return;
		}
		if (screenTimeout && screen.gameObject == screenTimeout) {
			StartTimeout ();
			return;
		}
	}

	bool TryDetermPlayerTeam ()
	{
		bool result = true;

		if (teamPositions.Length > 0) {
			// An out-of-range index means random: with -1 and two teams, Random.Range(0, 2) gives
			// 0 or 1, since the integer upper bound is exclusive.
			curPlayerTeam = (indexOfPlayerTeam >= 0 && indexOfPlayerTeam < teamPositions.Length) ? (indexOfPlayerTeam) : (Random.Range (0, teamPositions.Length));

			// A new array resets the score to all zeros each time the team is picked.
			score = new int[teamPositions.Length];
			UpdateScoreLable ();
		} else {
			Debug.LogError ("Недостаточно команд!");

			result = false;
		}

		return result;
	}

	bool TryDetermPlayerPlaceInTeam ()
	{
		bool result = true;

		// Depends on curPlayerTeam, so TryDetermPlayerTeam must run first.
		if (teamPositions [curPlayerTeam].startPosition.Length > 0) {
			curPlayerPosIndex = (IndexOfPlayerPosition >= 0 && IndexOfPlayerPosition < teamPositions [curPlayerTeam].startPosition.Length) ? (IndexOfPlayerPosition) : (Random.Range (0, teamPositions [curPlayerTeam].startPosition.Length));
		} else {
			Debug.LogError ("Недостаточно мест в команде!");

			result = false;
		}

		return result;
	}

	void RemoveAllObjects ()
	{
		if (ball) {
			Destroy (ball.gameObject);
		}

		if (carPlayer) {
			Destroy (carPlayer.gameObject);
		}

		foreach (var item in lstCarAI) {
			Destroy (item.gameObject);
		}
		// Clearing the list keeps AttachAITargets from reaching cars that are already queued for
		// destruction.
		lstCarAI.Clear ();
	}

	void CreateAndSetObjects ()
	{
		ball = Instantiate (prefBall, posStartBall.position, Random.rotation);
		ball.GetComponent<Game_CarsFootball.Ball> ().SetGoalCallback (Goal);

		for (int t = 0; t < teamPositions.Length; t++) {
			for (int p = 0; p < teamPositions [t].startPosition.Length; p++) {
				// Only the single (curPlayerTeam, curPlayerPosIndex) slot gets the player prefab;
				// every other slot gets an AI car.
				GameObject curObj = Instantiate ((t == curPlayerTeam && p == curPlayerPosIndex) ? (prefCarPlayer) : (prefCarAI), teamPositions [t].startPosition [p].position, teamPositions [t].startPosition [p].rotation);
				curObj.GetComponent<MGame_CarsFootball_TeamUnit> ().SetTeamSkinmaterial (teamAtribute [t]);

				if (t == curPlayerTeam && p == curPlayerPosIndex) {
					carPlayer = curObj.GetComponent<CarController> ();
				} else {
					lstCarAI.Add (curObj.GetComponent<CarAIControl> ());
				}
			}
		}

		if (speedometr) {
			speedometr.carSource = carPlayer;
		}
		cameraFollow.target = carPlayer.transform;
		// The camera is placed directly on the new player car's position and rotation.
		cameraFollow.transform.position = cameraFollow.target.transform.position;
		cameraFollow.transform.rotation = cameraFollow.target.transform.rotation;
	}

	void AttachAITargets ()
	{
		foreach (var item in lstCarAI) {
			item.SetTarget (ball.transform);
		}
	}


	void StartLoadingStage ()
	{
		// Coroutines are started by name so StopCoroutine by name and StopAllCoroutines can halt
		// them.
		StartCoroutine ("LoadingStage");
	}

	void StartGameplay ()
	{
		Debug.Log ("StartGameplay");

		StartCoroutine ("Gameplay");
	}


	IEnumerator LoadingStage ()
	{
		txtGoal.gameObject.SetActive (false);
		// Picks the team again and zeroes the score for a fresh match.
		TryDetermPlayerTeam ();
		RemoveAllObjects ();

		yield return new WaitForSeconds (1f);

		requiredModule<MAdController>().ShowInterstitial (true);

		yield return new WaitForSeconds (1f);

		TryDetermPlayerPlaceInTeam ();
		CreateAndSetObjects ();

		requiredModule<MScreensSwitcher>().SetScreen (screenGame);
	}

	IEnumerator Gameplay ()
	{
		Debug.Log ("Gameplay");
		// The timeout countdown in FixedUpdate is measured from here, so it includes the countdown
		// below.
		gameTime = Time.time;

		// The loop waits for t = 3, 2, 1 and 0, which is four one-second waits before the AI cars
		// move.
		int t = 3;
		while (t >= 0) {
			yield return new WaitForSeconds (1f);
			t--;
		}

		// AI cars stay idle until they are given the ball as a target.
		AttachAITargets ();
	}

	void Goal (int teamGate)
	{
		txtGoal.gameObject.SetActive (true);
		// Gate 0 is shown in red and any other gate in blue, matching the colours in
		// UpdateScoreLable.
		txtGoal.text = string.Format ("<color={0}>Goal!!!</color>", (teamGate == 0) ? ("red") : ("blue"));
		score [teamGate]++;
		UpdateScoreLable ();

		asMusic.PlayOneShot (acCrowd);
		// The goal sound is chosen by the same index as the score.
		asMusic.PlayOneShot (acGoal [teamGate]);

		StartCoroutine ("GoalReset");
	}

	/// <summary>
	/// Keeps the player's team and the score, re-rolls only the seat, then waits four seconds
	/// before the AI chases. The match timer keeps running throughout.
	/// </summary>
	IEnumerator GoalReset ()
	{
		yield return new WaitForSeconds (3f);

		txtGoal.gameObject.SetActive (false);
		RemoveAllObjects ();
		TryDetermPlayerPlaceInTeam ();
		CreateAndSetObjects ();

		int t = 3;
		while (t >= 0) {
			yield return new WaitForSeconds (1f);
			t--;
		}

		AttachAITargets ();
	}

	void UpdateScoreLable ()
	{
		// Team 1 is shown first in blue and team 0 second in red.
		txtScore.text = string.Format ("<color=blue>{0}</color> : <color=red>{1}</color>", score [1], score [0]);
	}


	protected override void BtnBack_Click ()
	{
		base.BtnBack_Click ();

		// Stops any pending loading, gameplay or goal reset so nothing spawns after leaving.
		StopAllCoroutines ();
		RemoveAllObjects ();

		if (requiredModule<MScreensSwitcher>().currentScreen == screenGame || requiredModule<MScreensSwitcher>().currentScreen == screenTimeout) {
			requiredModule<MAdController> ().ShowInterstitial (MAdController.ADProvider.UnityAD);
		}

		requiredModule<MScreensSwitcher>().SetScreen (0);
	}


	void FixedUpdate ()
	{
		if (requiredModule<MScreensSwitcher>().currentScreen == screenGame) {
			// With timeout 300, gameTime 10 and Time.time 100, this gives 300 - 90 = 210 seconds
			// left.
			float curTime = timeout - (Time.time - gameTime);
			txtTimer.text = DockStation.GeneralEx.ToTimeFormat (curTime);

			if (curTime < 0) {
				// InitiateTimeout moves gameTime forward and leaves the game screen, so this runs
				// once per timeout.
				InitiateTimeout ();
			}
		}
	}

	void InitiateTimeout ()
	{
		Debug.Log ("InitiateTimeout");
		gameTime = Time.time;
		requiredModule<MScreensSwitcher>().SetScreen (screenTimeout);
	}

	void StartTimeout ()
	{
		// A goal's reset still waiting would bring its own ball and cars beside the timeout's.
		StopCoroutine ("GoalReset");
		txtGoal.gameObject.SetActive (false);
		StartCoroutine ("TimeOut");
	}

	/// <summary>
	/// Unlike LoadingStage, the team and the score are kept. Switching back to the game screen
	/// starts Gameplay again and a new timer period.
	/// </summary>
	IEnumerator TimeOut ()
	{
		asMusic.PlayOneShot (acWhistle);
		RemoveAllObjects ();

		yield return new WaitForSeconds (1f);

		requiredModule<MAdController>().ShowInterstitial (true);

		yield return new WaitForSeconds (1f);

		TryDetermPlayerPlaceInTeam ();
		CreateAndSetObjects ();

		requiredModule<MScreensSwitcher>().SetScreen (screenGame);
	}
}

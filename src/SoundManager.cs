using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays each clip on its own child GameObject under the "Sounds" root. Sounds are found and
/// stopped by those children's names, "Sound_&lt;n&gt;".
/// </summary>
public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Each value is used directly as an index into musicClips, so renumbering changes which clip
	/// plays. PlayRandomAMMusic also stops sounds by raw numbers (29, 136 to 138).
	/// </summary>
	public enum SOUND_ID
	{
		NONE = -1,
		LOOP_SV,
		SFX_AM_TURN_INDICATOR,
		SFX_ALERT,
		SFX_TAP_CONFIRM,
		SFX_TAP_MOVE_CHARACTER,
		SFX_POP_UP,
		SFX_TAP_GENERIC,
		SFX_BORG_FIRE,
		SFX_FIRE_GUN,
		SFX_PHASER_FIRE = 10,
		SFX_TAP_PROBE,
		SFX_TAP_UNSELECT_CARD,
		SFX_REACTION,
		SFX_MISSION_FAIL,
		LOOP_COMBAT_TWO,
		LOOP_COMBAT_THREE,
		LOOP_AM_COMBAT_BEGIN,
		SFX_MISSION_SUCCESS,
		SFX_EXPLOSION,
		PVP_SHIP_MOVEMENT = 21,
		PVP_SHIP_FIRE_0,
		PVP_SHIP_EXPLODE,
		SFX_AM_ENTER_COMBAT_MODE,
		LOOP_PVP_BATTLE = 26,
		LOOP_ENGAGE_MISSION_MUSIC,
		LAUNCH_MUSIC,
		LOOP_AM,
		LOOP_SYSTEM,
		PVP_BEGIN = 32,
		PVP_WIN,
		PVP_LOOSE,
		AM_OBJECTIVE_COMPLETE,
		AM_ENGAGE_MISSION,
		VO_WELL_DONE_CAPTAIN,
		SFX_BOTTOM_MENU_LOAD = 39,
		SFX_RIGHT_MENU_CLOSE,
		SFX_RIGHT_MENU_OPEN,
		SFX_AM_GENERIC_COLLECTION,
		SFX_SV_COMMAND,
		SFX_SV_DILITHIUM,
		SFX_SV_RESEARCH,
		SFX_SV_POWER,
		LOOP_QUARK_MUSIC,
		SFX_DABO_ITEM,
		SFX_NEEDLE_TICK,
		SFX_DABO_WHEEEL_SPIN,
		SFX_TRANSPODER_ACTIVATED,
		SFX_DIPLOMACY_TALK_MALE,
		SFX_CONTROL_SWITCH_ACTIVATED,
		VO_INTRO_ALERT3,
		VO_INTRO_ALERT2,
		VO_INTRO_ALERT1,
		VO_AM_EXCELLENT_WORK,
		VO_AM_CLOAKED_OFFICER,
		VO_STORE_STARFLEET_GUARANTEES,
		VO_SYS_PROBE_READY_SIR,
		VO_AM_I_WILL_BE_IN_COMM,
		VO_QUARK_THIS_QUARK_CHARACTER,
		AM_ENEMY_PHASER3,
		AM_ENEMY_PHASER2,
		SFX_BEAMOUT,
		SFX_AM_INTERACTION_BEGINS,
		SFX_AM_IO_EXPLOSION,
		AM_ENEMY_PHASER1 = 68,
		SFX_RUSH_FAIL,
		SFX_FLY_XP,
		SFX_AM_DEATH_PLANT,
		SFX_AM_DEATH_ENEMIES,
		SFX_INTRO_01,
		SFX_INTRO_02,
		VO_SV_I_VE_BEEN_SERVING_FIGHTER_JADIZA_DAX,
		VO_SV_I_VE_BEEN_SERVING_DAEDALUS_HIKARU_SULU,
		VO_SV_OUT_FIRST_JOB,
		SFX_ENEMY_TAKEHIT3,
		VO_SV_OBJECTIVE_COMPLETED,
		PACK_ADD_TO_HUD,
		VO_SV_IF_WE_FIND_OR_BUILD,
		SFX_ENEMY_DEAD3,
		VO_SS_LETS_SEND_PROBE,
		VO_SS_EACH_CHALLENGE_YOU,
		VO_SS_SOME_PEOPLE_YOU_JUST,
		VO_PVP_AS_FOR_KNOWING_HOW_TO_GET,
		SFX_BUY_1_PROBE = 88,
		SFX_BUY_FULL_PROBE,
		SFX_BUY_UNLIMITED_PROBE,
		PLAYER_HURT5,
		SFX_DILITHIUM_ADDTOHUD,
		PLAYER_HURT4 = 94,
		STING_OFFICER_DOWN,
		STING_AWAYMISSION_SUCCESS,
		SFX_SCINCE_EXAMINE,
		STING_AM_CONGRATULATION,
		PLAYER_HURT3,
		PLAYER_HURT2 = 102,
		SFX_ENEMY_DEAD1 = 100,
		SFX_ENEMY_DEAD2,
		PLAYER_HURT1 = 106,
		SFX_ENEMY_PLANT_TAKEHIT = 103,
		SFX_ENEMY_TAKEHIT1,
		SFX_ENEMY_TAKEHIT2,
		AM_FOUND_OFFICER = 107,
		AM_STING_CONGRATULATION,
		SFX_COLLECT_XP,
		LOOP_ALARM,
		SFX_ZOOM,
		LOOP_RUSH_MENU_APPEAR,
		SFX_RUSH_SUCCES,
		PLAYER_DEAD5,
		PACK_OPEN,
		SFX_CONSTRUCTION_DONE,
		SFX_ASSIGN_DONE,
		LOOP_TUTORIAL_BG,
		SFX_MINE_DILITHIUM,
		STING_BEGIN_AWAY_MISSION_1,
		STING_BEGIN_AWAY_MISSION_2,
		MUSIC_LOOP_DIPLOMACY,
		MUSIC_LOOP_ENGINEERING,
		MUSIC_LOOP_SCIENCE,
		SFX_POPUP_CLOSE,
		LOOP_FLEET_SETUP,
		SFX_CONSTRUCT_START,
		SFX_UPGRADE_START,
		SFX_LEVEL_UP,
		MUSIC_LOOP_BEAM_OUT,
		STORE_OFFICER_COMMON = 133,
		STORE_LAST_OFFICER_REVEALED,
		LEVEL_UP_FIREWORKS,
		AM_LOOP_TWO,
		AM_LOOP_THREE,
		AM_LOOP_FOUR,
		LOOP_MUSIC_STORE,
		STORE_OFFICER_MEDIUM,
		STORE_OFFICER_RARE,
		STORE_OFFICER_SUPERRARE,
		PLAYER_DEAD1,
		PLAYER_DEAD2,
		PLAYER_DEAD3,
		PLAYER_DEAD4,
		LOOP_PROBING,
		SFX_UNLOCK_ITEM,
		SFX_INTR_BG,
		SFX_INTRO_COMMITTEE_001
	}

	public int amRandomMusicID;

	public SOUND_ID defaultSound;

	private static SoundManager soundManager;

	public bool enableSound = true;

	public AudioSource audioSource;

	public SOUND_ID lastSoundPlayed = SOUND_ID.NONE;

	private GameObject soundObject;

	private static GameObject soundObj = null;

	public AudioClip[] musicClips;

	public void Start()
	{
		amRandomMusicID = 0;
	}

	/// <summary>
	/// When no "Sounds" object exists, this also creates the "Sounds" root that playSound
	/// parents every clip under.
	/// </summary>
	public static SoundManager Instance()
	{
		if (soundManager == null)
		{
			if (GameObject.Find("Sounds") == null)
			{
				soundObj = new GameObject("Sounds");
				soundObj.AddComponent<DontDestroyOnLoad>();
			}
			soundObj = GameObject.Find("Sounds");
			if (GameObject.Find("SoundManager") == null)
			{
				GameObject gameObject = UnityEngine.Object.Instantiate(ResourceDatabase.Instance().GetPrefab("SoundManager"));
				gameObject.name = "SoundManager";
			}
			// Looked up again by name so the same path serves a scene object and one just
			// instantiated.
			soundManager = GameObject.Find("SoundManager").GetComponent<SoundManager>();
		}
		return soundManager;
	}

	/// <summary>
	/// Every playing sound is cleared, whether sound is being switched on or off.
	/// </summary>
	public void enableSounds(bool value)
	{
		enableSound = value;
		stopAllSounds();
	}

	public void playSound(SOUND_ID id, bool loop = false, bool isBackgroundMsic = false, float volume = 1f, bool isFadeIn = false)
	{
		// A stored 0 in "sfx" mutes one-shots. PlayerPrefs.GetInt returns 0 for a missing key, so
		// an unset key also mutes.
		if (PlayerPrefs.GetInt("sfx") == 0 && !loop)
		{
			return;
		}
		// Even with music off, the current "Sound_0" object is removed.
		if (PlayerPrefs.GetInt("Music") == 0 && loop)
		{
			stopMusic();
			return;
		}
		// A new loop tears down every child first, so a loop never plays alongside older sounds.
		if (loop)
		{
			stopMusic();
			stopAllSounds();
		}
		// Background music is named by its id so stopSound(id) can find it. All other sounds share
		// the name "Sound_0", which stopMusic removes.
		if (isBackgroundMsic)
		{
			soundObject = new GameObject("Sound_" + (int)id);
		}
		else
		{
			soundObject = new GameObject("Sound_0");
		}
		soundObject.transform.SetParent(soundObj.transform);
		soundObject.AddComponent<AudioSource>();
		// id must be a valid index into musicClips; NONE (-1) throws.
		soundObject.GetComponent<AudioSource>().clip = musicClips[(int)id];
		soundObject.GetComponent<AudioSource>().Play();
		// A fade-in ends at volume 1, and the volume argument is not used.
		if (isFadeIn)
		{
			StartCoroutine(FadeIn(soundObject.GetComponent<AudioSource>(), 1.2f));
		}
		else
		{
			soundObject.GetComponent<AudioSource>().volume = volume;
		}
		lastSoundPlayed = id;
		// Loops live until stopped. One-shots are destroyed once the clip's length in seconds has
		// passed.
		if (loop)
		{
			soundObject.GetComponent<AudioSource>().loop = true;
		}
		else if (soundObject != null && soundObject.GetComponent<AudioSource>() != null && soundObject.GetComponent<AudioSource>().clip != null)
		{
			UnityEngine.Object.Destroy(soundObject, soundObject.GetComponent<AudioSource>().clip.length);
		}
	}

	/// <summary>
	/// Zero fades the sound out and destroys it. Any other value fades in to full volume, not to
	/// _volume.
	/// </summary>
	public void HandleVolumeForSpecificSound(float _volume, int soundID)
	{
		if (_volume == 0f)
		{
			FadeInFadeOut(false, soundID);
		}
		else
		{
			FadeInFadeOut(true, soundID);
		}
	}

	public void FadeInFadeOut(bool isFadeInOrFadeOut, int soundID)
	{
		AudioSource audioSource = GetAudioSource(soundID);
		if (audioSource != null)
		{
			if (isFadeInOrFadeOut)
			{
				StartCoroutine(FadeIn(audioSource, 2f));
			}
			else
			{
				StartCoroutine(FadeOut(audioSource, 1f));
			}
		}
	}

	private AudioSource GetAudioSource(int soundID)
	{
		GameObject gameObject = GameObject.Find("Sounds").gameObject;
		for (int i = 0; i < gameObject.transform.childCount; i++)
		{
			string text = "Sound_" + soundID.ToString();
			if (gameObject.transform.GetChild(i).name.ToString() == text)
			{
				AudioSource component = gameObject.transform.GetChild(i).GetComponent<AudioSource>();
				return component;
			}
			text = "Sound_" + soundID.ToString();
			if (gameObject.transform.GetChild(i).name.ToString() == text)
			{
				AudioSource component2 = gameObject.transform.GetChild(i).GetComponent<AudioSource>();
				return component2;
			}
			continue;
		}
		return null;
	}

	/// <summary>
	/// Volume rises by 0.5 / FadeTime per second, so reaching 1 takes twice FadeTime; FadeTime 2
	/// takes about 4 s.
	/// </summary>
	private IEnumerator FadeIn(AudioSource audioSource, float FadeTime)
	{
		float startVolume = 0.5f;
		if (audioSource != null)
		{
			audioSource.volume = 0f;
			audioSource.Play();
			// The null check also turns false once the object is destroyed mid-fade, which ends
			// the loop.
			while (audioSource != null && audioSource.volume < 1f)
			{
				audioSource.volume += startVolume * Time.deltaTime / FadeTime;
				yield return null;
			}
			if (audioSource != null)
			{
				// Clamped because the last step can overshoot 1.
				audioSource.volume = 1f;
				yield break;
			}
			if (audioSource == null)
			{
				yield break;
			}
		}
		else
		{
			yield break;
		}
	}

	/// <summary>
	/// Linear fade from the current volume to 0 over FadeTime seconds. For example, volume 0.8 with
	/// FadeTime 1 drops 0.8 per second. The whole sound object is then destroyed.
	/// </summary>
	private IEnumerator FadeOut(AudioSource audioSource, float FadeTime)
	{
		// audioSource must not be null here, since its volume is read before any check.
		float startVolume = audioSource.volume;
		while (audioSource != null && audioSource.volume > 0f)
		{
			audioSource.volume -= startVolume * Time.deltaTime / FadeTime;
			yield return null;
		}
		if (audioSource != null)
		{
			audioSource.Stop();
			audioSource.volume = startVolume;
			UnityEngine.Object.Destroy(audioSource.transform.gameObject);
			yield break;
		}
		if (audioSource == null)
		{
			yield break;
		}
		yield break;
	}

	public void stopAllSoundsExceptMusic()
	{
		// Starts at 1 so objects named "Sound_0" are kept.
		for (int i = 1; i < soundObj.transform.childCount; i++)
		{
			GameObject gameObject = GameObject.Find("Sounds/Sound_" + i);
			if (gameObject != null)
			{
				UnityEngine.Object.Destroy(GameObject.Find("Sounds/Sound_" + i).gameObject);
			}
		}
	}

	/// <summary>
	/// GameObject.Find returns a single match, so when several "Sound_0" children exist, one call
	/// removes only one.
	/// </summary>
	public void stopMusic()
	{
		GameObject gameObject = GameObject.Find("Sounds/Sound_0");
		if (gameObject != null)
		{
			lastSoundPlayed = SOUND_ID.NONE;
			GameObject gameObject2 = GameObject.Find("Sounds/Sound_0");
			UnityEngine.Object.Destroy(gameObject2);
		}
	}

	public void stopSound(int id)
	{
		GameObject gameObject = GameObject.Find("Sounds/Sound_" + id);
		if (gameObject != null)
		{
			UnityEngine.Object.Destroy(GameObject.Find("Sounds/Sound_" + id).gameObject);
		}
	}

	public void stopAllSounds()
	{
		GameObject gameObject = GameObject.Find("Sounds").gameObject;
		// Index 0 is the root's own Transform, which the loop skips so "Sounds" survives. Nested
		// descendants are included, and any exception is swallowed.
		Transform[] componentsInChildren = gameObject.transform.GetComponentsInChildren<Transform>();
		try
		{
			for (int i = 1; i < componentsInChildren.Length; i++)
			{
				UnityEngine.Object.Destroy(componentsInChildren[i].gameObject);
			}
		}
		catch (Exception)
		{
		}
	}

	public void HandleVolume(float _volume, int soundID = 0)
	{
		GameObject gameObject = GameObject.Find("Sounds").gameObject;
		// Every child must carry an AudioSource, or GetComponent returns null and the assignment
		// throws.
		for (int i = 0; i < gameObject.transform.childCount; i++)
		{
			gameObject.transform.GetChild(i).GetComponent<AudioSource>().volume = _volume;
		}
	}

	public void PlayRandomAMMusic(bool stop = false)
	{
		if (!stop)
		{
			// The integer overload excludes the max, so num is 1 to 4.
			int num = UnityEngine.Random.Range(1, 5);
			Instance().amRandomMusicID = num;
			switch (num)
			{
			case 1:
				Instance().playSound(SOUND_ID.LOOP_AM, true);
				break;
			case 2:
				Instance().playSound(SOUND_ID.AM_LOOP_TWO, true);
				break;
			case 3:
				Instance().playSound(SOUND_ID.AM_LOOP_THREE, true);
				break;
			case 4:
				Instance().playSound(SOUND_ID.AM_LOOP_FOUR, true);
				break;
			default:
				Instance().playSound(SOUND_ID.LOOP_AM, true);
				break;
			}
		}
		if (stop)
		{
			Instance().stopMusic();
			Instance().stopSound((int)SOUND_ID.LOOP_AM);
			Instance().stopSound((int)SOUND_ID.AM_LOOP_TWO);
			Instance().stopSound((int)SOUND_ID.AM_LOOP_THREE);
			Instance().stopSound((int)SOUND_ID.AM_LOOP_FOUR);
		}
	}
}

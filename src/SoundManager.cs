/*
 * Plays the game's music, ambient sea loop and sound effects through five AudioSources added to
 * the main camera, and keeps their volume and mute settings in GamePrefs. Awake creates the
 * sources and loads the clips from Resources. Start applies the saved settings and starts the sea
 * loop. The Set and Toggle methods keep sources, sliders, mute controls and prefs in step. On
 * pause or loss of focus, Update fades all audio out over several frames and fades it back on
 * return, using the saved prefs as targets. Game music plays an intro on musicSource, then a loop
 * on loopSource.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour {
	//Sounds
	//Sound Object
	public SoundSlider soundSlider;
	public MusicSlider musicSlider;
	public MusicMute musicMute;
	public SoundMute soundMute;
	
	//Master Sounds
	private AudioClip mainTrack;
	private AudioClip gameIntro;
	private AudioClip gameLoop;
	
	//Sound Effects
	private AudioClip[] bubblePop, sharkBite, crabSnap, bellRing, fogHorn, flashDash, wetDash; 
	private AudioClip loopingSea;
	
	private AudioClip ropeTwang;
	
	private AudioClip suckerFishLoop;
	
	private AudioClip pufferInflate;
	private AudioClip pufferDeflate;
	private AudioClip rainbowBeam;
	private AudioClip pearl;
	private AudioClip squid;
	
	private AudioClip starfishDeploy;
	private AudioClip starfishAttack;
	
	private AudioClip piranhaDash;
	private AudioClip piranhaChatter;
	
	private AudioClip whaleCall;
	private AudioClip whaleSplash;
	
	//Audio source objects
	private AudioSource ambientSource, musicSource, soundSource, loopSource, suckerSource;
	
	//Vars for tracking sound settings
	private string SoundVolumeKey = "SoundVolume", MusicVolumeKey = "MusicVolume", SoundMuteKey = "SoundMute", MusicMuteKey = "MusicMute";
	
	/// <summary>
	/// fadeRate is in volume units per second: at 2.0, a volume of 0.7 falls to the 0.1 cutoff in
	/// about 0.3 seconds.
	/// </summary>
	private float prevMusicVolume, prevSoundVolume, fadeRate = 2.0f;
	private bool prevSoundMute, prevMusicMute, gamePlaying = true;
	private float ambientDamping = 0f;
	/// <summary>
	/// Set to one frame's fade step in OnApplicationPause and zeroed in OnApplicationFocus; it is
	/// added to the restored volumes when a fade in ends.
	/// </summary>
	private float iosFadeOffsetHack = 0f;
	/// <summary>
	/// fadedOut stays true from the start of a fade out until a fade in completes; it both blocks
	/// SaveSoundSettings and allows the next fade in.
	/// </summary>
	private bool setManually = false, fadingOut = false, fadingIn = false, fadeIsReady = false, fadedOut = false;
	
	/// <summary>
	/// fadeIsReady is set last, so pause and focus callbacks do nothing until the sources and clips
	/// exist.
	/// </summary>
	void Awake() {
		ambientSource = Camera.mainCamera.gameObject.AddComponent<AudioSource>();
		musicSource = Camera.mainCamera.gameObject.AddComponent<AudioSource>();
		soundSource = Camera.mainCamera.gameObject.AddComponent<AudioSource>();
		loopSource = Camera.mainCamera.gameObject.AddComponent<AudioSource>();
		suckerSource = Camera.mainCamera.gameObject.AddComponent<AudioSource>();
		
		// Counts must match the Random.Range bounds in the Play methods; 5 loads SFX-Bubble-Pop-0
		// through SFX-Bubble-Pop-4.
		bubblePop = LoadSFXArray("SFX-Bubble-Pop-", 5);
		sharkBite = LoadSFXArray("SFX-Shark-Bite-", 10);
		crabSnap = LoadSFXArray ("SFX-Crab-Snap-", 6);
		bellRing = LoadSFXArray("SFX-Bell-Ring-", 3);
		fogHorn = LoadSFXArray("SFX-FogHorn-", 4);
		flashDash = LoadSFXArray("SFX-Dash-Electric-", 2);
		wetDash = LoadSFXArray("SFX-Dash-Wet-", 3);
		
		ropeTwang = LoadSFX("SFX-Rope-Twang-1");
		
		suckerFishLoop = LoadSFX("SFX-Sucking-Air-Loop");
		loopingSea = LoadSFX("SFX-Waves-Loop-Short");
		
		pufferInflate = LoadSFX("SFX-Puffer_fish_inflate02");
		pufferDeflate = LoadSFX("SFX-Puffer_fish_deflate05");
		
		rainbowBeam = LoadSFX("SFX-Rainbow-Beam");
		pearl = LoadSFX("SFX-Pearl");
		squid = LoadSFX("SFX-Squid");
		
		starfishDeploy = LoadSFX("SFX-Starfish-Deploy");
		starfishAttack = LoadSFX("SFX-Starfish-Attack");
		
		piranhaDash = LoadSFX("SFX-Piranha-Dash");
		piranhaChatter = LoadSFX("SFX-Piranha-Chatter");
		
		whaleCall = LoadSFX("SFX-Whale-Call");
		whaleSplash = LoadSFX("SFX-Whale-Splash");		
		
		mainTrack = (AudioClip)Resources.Load("Track-Menu-Theme", typeof(AudioClip));
		gameIntro = (AudioClip)Resources.Load("Track-Normal-Mode-Intro", typeof(AudioClip));
		gameLoop = (AudioClip)Resources.Load("Track-Normal-Mode-Loop", typeof(AudioClip));
	
		fadeIsReady = true;
	}
	
    /// <summary>
    /// While game music is on, it starts the loop once the intro passes the given playback time,
    /// and the isPlaying check keeps it from restarting every frame. It then drives whichever fade
    /// is active, or turns runInBackground off when none is.
    /// </summary>
    void Update() {
        if(gamePlaying && 
            !loopSource.isPlaying &&
            musicSource.clip == gameIntro && 
            musicSource.time >= (104.53f)) {
            	loopSource.Play();
        }
        
		if(!fadingIn && !fadingOut) {
            Application.runInBackground = false;
        } else
		if(fadingOut) {
            FadeAllAudioOut();
        } else if(fadingIn) {
			FadeAllAudioIn();
		}
	}
	
	/// <summary>
	/// Each frame lowers every source that was unmuted when the fade began by deltaTime times
	/// fadeRate and mirrors the value on its slider; at 60 fps each step is about 0.033.
	/// runInBackground stays on so the fade keeps running while the app is unfocused.
	/// </summary>
	void FadeAllAudioOut() {
		if(fadingOut && !fadingIn) {
			float newVolume = 0;
			Application.runInBackground = true;		
		
			if(soundSource.volume > 0 && !prevSoundMute) {
				newVolume = soundSource.volume - (Time.deltaTime * fadeRate);
				SetSoundVolume(newVolume);
				soundSlider.SetValue(newVolume);
			}
			
			if(musicSource.volume > 0 && !prevMusicMute) {
				newVolume = musicSource.volume - (Time.deltaTime * fadeRate);
				SetMusicVolume(newVolume);
				musicSlider.SetValue(newVolume);
			}
				
			// Below 0.1 both are forced to 0, which mutes them through SetSoundVolume and
			// SetMusicVolume; a source muted when the fade began counts as faded.
			if((prevMusicMute || musicSource.volume <= 0.1f) && (prevSoundMute || soundSource.volume <= 0.1f)) {
				if(!prevSoundMute) {
					SetSoundVolume(0);
					soundSlider.SetValue(0);
				}
				if(!prevMusicMute) {
					SetMusicVolume(0);
					musicSlider.SetValue(0);
				}
           		fadingOut = false;
           		Application.runInBackground = false;
			}
		}
	}
	
	/// <summary>
	/// Raises each unmuted source toward the volume captured at fade out. When both reach their
	/// targets, it sets them to the target plus the offset and zeroes the targets. Values along the
	/// way are not written to prefs, because fadedOut stays true until the end.
	/// </summary>
	void FadeAllAudioIn() {
		if(fadingIn && !fadingOut) {
			float newVolume = 0;
			Application.runInBackground = true;
			
			if(soundSource.volume < prevSoundVolume && !prevSoundMute) {
				newVolume = soundSource.volume + (Time.deltaTime * fadeRate);
				SetSoundVolume(newVolume);
				soundSlider.SetValue(newVolume);
			}
			
			if(musicSource.volume < prevMusicVolume && !prevMusicMute) {
				newVolume = musicSource.volume + (Time.deltaTime * fadeRate);
				SetMusicVolume(newVolume);
				musicSlider.SetValue(newVolume);
			}
			
			if(musicSource.volume >= prevMusicVolume && soundSource.volume >= prevSoundVolume) {
				if(!prevSoundMute) {
					SetSoundVolume(prevSoundVolume + iosFadeOffsetHack);
					soundSlider.SetValue(prevSoundVolume + iosFadeOffsetHack);
					prevSoundVolume = 0;
				}
				
				if(!prevMusicMute) {
					SetMusicVolume(prevMusicVolume + iosFadeOffsetHack);
					musicSlider.SetValue(prevMusicVolume + iosFadeOffsetHack);
					prevMusicVolume = 0;
				}
				fadingIn = false;
				fadedOut = false;
				Application.runInBackground = false;
			}
		}
	}
	
	AudioClip LoadSFX(string sfx) {
		return (AudioClip)Resources.Load(sfx, typeof(AudioClip));
	}
	
	/// <summary>
	/// Appends indices 0 to count-1 to the prefix: ("SFX-FogHorn-", 4) loads SFX-FogHorn-0 through
	/// SFX-FogHorn-3. A resource that is not found leaves a null slot.
	/// </summary>
	AudioClip[] LoadSFXArray(string sfx, int count){
	    AudioClip[] audio = new AudioClip[count];
	    for(int i = 0; i < count; i++){
			string sfxName = sfx + i.ToString();
	        audio[i] = LoadSFX(sfxName);
	    }
	    return audio;
	}
	
	void Start () {
		SetupSources();
	}
	
	/// <summary>
	/// Unity passes true when pausing, so paused is inverted to fade out on pause.
	/// </summary>
	void OnApplicationPause(bool paused) {
		// Only the pause path sets a nonzero offset; focus changes reset it to 0.
		iosFadeOffsetHack = Time.deltaTime * fadeRate;
		if(fadeIsReady) {
			FadeAudioOnFocus(!paused);
		}
	}
	
	void OnApplicationFocus(bool focus) {
		iosFadeOffsetHack = 0;
		if(fadeIsReady) {
			FadeAudioOnFocus(focus);
		}
	}
	
	/// <summary>
	/// Losing focus captures the targets and mute states, then takes the first fade step at once.
	/// Regaining focus cancels any fade out and starts a fade in.
	/// </summary>
	void FadeAudioOnFocus(bool focus) {
		if(!focus) {
			// The targets come from saved prefs, which keep the player's settings while the
			// audio is faded out.
			prevMusicVolume = GamePrefs.GetFloat(MusicVolumeKey, 0.7f);
			prevSoundVolume = GamePrefs.GetFloat(SoundVolumeKey, 0.7f);
			// Mute states are captured so both fades leave alone any channel the player had muted.
			prevSoundMute = soundSource.mute;
			prevMusicMute = musicSource.mute;
			fadingOut = true;
			fadingIn = false;
			fadedOut = true;
			FadeAllAudioOut();
		} else if(focus) {
			fadingOut = false;
			// Only a fade out's saved targets are faded back to.
			fadingIn = fadedOut;
			FadeAllAudioIn();
		} else {
            Application.runInBackground = false; // prevent background sound playback when paused
        }
	}

	/// <summary>
	/// Each pair of sources reads the same pref keys, defaulting to volume 0.7 and unmuted; a muted
	/// channel shows its slider at 0 but keeps its stored volume.
	/// </summary>
	void SetupSources () {
		//Music Settings
		musicSource.volume = GamePrefs.GetFloat(MusicVolumeKey, 0.7f);
		musicSource.mute = (1 == GamePrefs.GetInt(MusicMuteKey, 0)) ? true : false;
		
		loopSource.volume = GamePrefs.GetFloat(MusicVolumeKey, 0.7f);
		loopSource.mute = (1 == GamePrefs.GetInt(MusicMuteKey, 0)) ? true : false;

		//Sound Settings
		soundSource.volume = GamePrefs.GetFloat(SoundVolumeKey, 0.7f);
		soundSource.mute = (1 == GamePrefs.GetInt(SoundMuteKey, 0)) ? true : false;
		
		suckerSource.volume = GamePrefs.GetFloat(SoundVolumeKey, 0.7f);
		suckerSource.mute = (1 == GamePrefs.GetInt(SoundMuteKey, 0)) ? true : false;
		
		musicMute.SetValue(musicSource.mute);
		soundMute.SetValue(soundSource.mute);
		
		if(musicSource.mute) musicSlider.SetValue(0);
		else musicSlider.SetValue(musicSource.volume);
		
		if(soundSource.mute) soundSlider.SetValue(0);
		else soundSlider.SetValue(soundSource.volume);
		
		//Start Loop
		PlayLoopingSea();
	}
	
	//Non-Looping Audio Functions
	public void PlaySharkBite() {
		// Random.Range with int bounds excludes 10, so indices 0 to 9 cover all ten loaded bites.
		soundSource.PlayOneShot(sharkBite[Random.Range (0, 10)]);
	}
	
	public void PlayBubblePop() {
		soundSource.PlayOneShot(bubblePop[Random.Range (0, 5)]);
	}
	
	public void PlayBellRing() {
		soundSource.PlayOneShot(bellRing[Random.Range (0, 3)]);
	}
	
	public void PlayFogHorn() {
		soundSource.PlayOneShot(fogHorn[Random.Range (0, 4)]);
	}
	
	public void PlayFlashDash() {
		soundSource.PlayOneShot(flashDash[Random.Range (0, 2)]);
	}
	
	public void PlayWetDash() {
		soundSource.PlayOneShot(wetDash[Random.Range (0, 3)]);
	}
	
	public void PlayCrabSnap() {
		soundSource.PlayOneShot(crabSnap[Random.Range (0, 6)]);
	}
	
	public void PlayRopeTwang() {
		soundSource.PlayOneShot(ropeTwang);
	}
	
	public void PlayPufferInflate() {
		soundSource.PlayOneShot(pufferInflate);
	}
	
	public void PlayPufferDeflate() {
		soundSource.PlayOneShot(pufferDeflate);
	}
	
	public void PlayRainbowBeam() {
		soundSource.PlayOneShot(rainbowBeam);
	}
	
	public void PlayPearl() {
		soundSource.PlayOneShot(pearl);
	}
	
	public void PlaySquid() {
		soundSource.PlayOneShot(squid);
	}
	
		
	public void PlayStarfishDeploy() {
		soundSource.PlayOneShot(starfishDeploy);
	}
	
	public void PlayStarfishAttack() {
		soundSource.PlayOneShot(starfishAttack);
	}
	
	public void PlayPiranhaDash() {
		soundSource.PlayOneShot(piranhaDash);
	}
	
	public void PlayPiranhaChatter() {
		soundSource.PlayOneShot(piranhaChatter);
	}
	
	public void PlayWhaleCall() {
		soundSource.PlayOneShot(whaleCall);
	}
	
	public void PlayWhaleSplash() {
		soundSource.PlayOneShot(whaleSplash);
	}
	//End Non-Looping Audio Functions
	
	//Looping Audio Functions
	public void PlaySuckerFishLoop() {
		// Stopping before the clip is set restarts the loop from its beginning on every call.
		suckerSource.Stop();
		suckerSource.loop = true;
		suckerSource.clip = suckerFishLoop;
		suckerSource.Play();
	}
	
	public void StopSuckerFishLoop() {
		suckerSource.Stop();
	}

	public void PlayLoopingSea() {
		// The sea plays at 30 percent of the sound volume, so 0.7 gives 0.21; SetSoundVolume
		// applies the same factor.
		ambientDamping = 0.3f;
		ambientSource.Stop();
		ambientSource.clip = loopingSea;
		ambientSource.loop = true;
		ambientSource.mute = soundSource.mute;
		ambientSource.volume = soundSource.volume * ambientDamping;
		ambientSource.Play();
	}
	//End Looping Audio Functions
	
	//Music Functions
	public void PlayMainTheme () {
		// Switches to the menu theme only when game music was on, so repeated calls do not restart
		// it. Clearing gamePlaying also stops Update from starting the game loop.
		StopCoroutine("WaitForIntro");
		if(gamePlaying) {
			gamePlaying = false;
			loopSource.Stop();
			musicSource.Stop();
			musicSource.clip = mainTrack;
			musicSource.loop = true;
			musicSource.Play();
		}
	}
	
	void checkLastIntroSample() {
		
	}
	
	void PlayGameIntro() {
		loopSource.Stop();
		musicSource.Stop();
		musicSource.clip = gameIntro;
		musicSource.loop = false;
		musicSource.Play();
	}
	
	/// <summary>
	/// Loads the game loop into loopSource without playing it; PlayGameIntro starts the intro, and
	/// Update starts the loop later.
	/// </summary>
	public void PlayGameMusic() {
		gamePlaying = true;
		loopSource.Stop();
		loopSource.clip = gameLoop;
		loopSource.loop = true;
		PlayGameIntro();
		StopCoroutine("WaitForIntro");
	}
	
	/// <summary>
	/// Starts the loop after waitTime only if game music is still on.
	/// </summary>
	IEnumerator WaitForIntro(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		if(gamePlaying) {
			loopSource.Play();
		}
	}
	
	IEnumerator StopIntro(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		musicSource.Stop();
	}
	
	/// <summary>
	/// A positive volume unmutes if needed and sets the music and loop sources together. Zero or
	/// below mutes both without changing their volume, so a later unmute brings back the last
	/// positive level.
	/// </summary>
	public void SetMusicVolume(float volume) {
		if(musicSource.mute && volume > 0) {
			musicSource.mute = false;
			loopSource.mute = false;
			musicSource.volume = volume;
			loopSource.volume = volume;
			musicMute.SetValue(false);
		} else if(!musicSource.mute && volume > 0) {
			musicSource.volume = volume;
			loopSource.volume = volume;
		}

		if(volume <= 0) {
			loopSource.mute = true;
			musicSource.mute = true;
			musicMute.SetValue(true);
		}
		
		// Every change is written to prefs, except while the audio is faded out.
		SaveSoundSettings();
	}
	
	/// <summary>
	/// Same rules as SetMusicVolume for the sound, sucker and ambient sources, with ambient scaled
	/// by ambientDamping; 0.5 gives ambient 0.15.
	/// </summary>
	public void SetSoundVolume(float volume) {
		if(soundSource.mute && volume > 0) {
			soundSource.mute = false;
			soundSource.volume = volume;
			ambientSource.mute = false;
			ambientSource.volume = volume * ambientDamping;
			suckerSource.mute = false;
			suckerSource.volume = volume;
			soundMute.SetValue(false);
		} else if(!soundSource.mute && volume > 0) {
			soundSource.volume = volume;
			suckerSource.volume = volume;
			ambientSource.volume = volume * ambientDamping;
		}
		
		if(volume <= 0) {
			suckerSource.mute = true;
			soundSource.mute = true;
			ambientSource.mute = true;
			soundMute.SetValue(true);
		}
		
		SaveSoundSettings();
	}

	/// <summary>
	/// Mutes without touching volume, so the slider shows 0 while muted and the kept volume once
	/// unmuted; the slider is updated only when one is assigned.
	/// </summary>
	public void ToggleSoundMute(bool mute) {
		soundSource.mute = mute;
		ambientSource.mute = mute;
		suckerSource.mute = mute;
		
		if(soundSlider != null) {
			if(mute) soundSlider.SetValue(0); 
			else soundSlider.SetValue(soundSource.volume);
		}
		
		SaveSoundSettings();
	}
	
	public void ToggleMusicMute(bool mute) {
		musicSource.mute = mute;
		loopSource.mute = mute;
		
		if(musicSlider != null) {
			if(mute)musicSlider.SetValue(0); 
			else musicSlider.SetValue(musicSource.volume);
		}
		
		SaveSoundSettings();
	}
	
	void OnApplicationQuit() {
		SaveSoundSettings();
	}

	/// <summary>
	/// Mute flags are stored as 1 or 0, the form SetupSources reads back.
	/// </summary>
	void SaveSoundSettings() {
		if(fadedOut) return;
		GamePrefs.SetFloat(SoundVolumeKey, soundSource.volume);
		GamePrefs.SetFloat(MusicVolumeKey, musicSource.volume);
		
		int muteCode = soundSource.mute ? 1 : 0;
		GamePrefs.SetInt(SoundMuteKey, muteCode);
		
		muteCode = musicSource.mute ? 1 : 0;
		GamePrefs.SetInt(MusicMuteKey, muteCode);
	}
}

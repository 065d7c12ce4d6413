/*
 * Plays the game's audio: the AudioSource on this object loops a randomly picked background clip,
 * and a separate soundFxSource plays one-shot effects without stopping that track. StartSound must
 * run first, since it fetches the background source every other background method uses. Sound and
 * music on/off choices are stored in PlayerPrefs and reapplied through the mixer's "MasterVolume"
 * parameter whenever one changes.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
    public AudioMixer myAudioMixer;
    public AudioClip[] bg_Sounds;
    public AudioClip buttonClick_Sfx;
    public AudioClip die_Sfx;
    public AudioClip collectLine_Sfx;
    public AudioClip selectBlock_Sfx;
    public AudioClip dropBlock_Sfx;
    public AudioClip rotateBlock_Sfx;
    public AudioClip blockWrong;
    public AudioClip blockSpawnFly;
    public AudioClip lose_showVideo_sfx;

    public AudioSource soundFxSource;
    /// <summary>
    /// Assigned only by StartSound and null until then.
    /// </summary>
    private AudioSource soundBgSource;

    public void SetVolumeBgSound(float _vol)
    {
        soundBgSource.volume = _vol;
    }

    public void StartSound()
    {
        // Uses the AudioSource attached to this same GameObject, not soundFxSource.
        soundBgSource = GetComponent<AudioSource>();
        RandomBGSound();
        InitSound();
    }

    public void RandomBGSound()
    {
        // Integer Random.Range excludes the upper bound, so any index from 0 to Length-1 can be
        // picked.
        int id = Random.Range(0, bg_Sounds.Length);
        soundBgSource.Stop();
        soundBgSource.clip = bg_Sounds[id];
        soundBgSource.Play();
    }

    public void TurnOnSound(bool _isOn)
    {
        if (_isOn)
        {
            // The status is saved as 1 or 0 and flushed at once, then InitSound reapplies both
            // saved statuses together.
            PlayerPrefs.SetInt(ConstantKey.SOUND_STATUS, 1);
            PlayerPrefs.Save();
            InitSound();
        }
        else {
            PlayerPrefs.SetInt(ConstantKey.SOUND_STATUS, 0);
            PlayerPrefs.Save();
            InitSound();
        }
    }

    public void TurnOnOffMusic(bool _isOn)
    {
        if (_isOn)
        {
            PlayerPrefs.SetInt(ConstantKey.MUSIC_STATUS, 1);
            PlayerPrefs.Save();
            InitSound();
        }
        else
        {
            PlayerPrefs.SetInt(ConstantKey.MUSIC_STATUS, 0);
            PlayerPrefs.Save();
            InitSound();
        }
    }

    private void InitSound()
    {
        // Both keys default to 1, so with nothing saved yet sound and music start on.
        int soundStatus = PlayerPrefs.GetInt(ConstantKey.SOUND_STATUS, 1);
        int musicStatus = PlayerPrefs.GetInt(ConstantKey.MUSIC_STATUS, 1);
        if (musicStatus == 1)
        {
            // Both statuses write this same mixer parameter, in decibels, and the sound status is
            // applied second; -80 is the mixer's floor and silences the output.
            myAudioMixer.SetFloat("MasterVolume", 10);
			// Restarts the background track if it was stopped, keeping its current clip.
			if (!soundBgSource.isPlaying) soundBgSource.Play();
        }
        else
        {
            myAudioMixer.SetFloat("MasterVolume", -80);
        }

        if (soundStatus == 1)
        {
            myAudioMixer.SetFloat("MasterVolume", 10);
        }
        else
        {
            myAudioMixer.SetFloat("MasterVolume", -80);
        }


    }

    #region FX Sounds
    //-------------------------------- FX Sounds ---------------------------------

    public void PlayClickBtnSound()
    {
    
        // PlayOneShot lets effects overlap on the one effects source instead of replacing each
        // other.
        soundFxSource.PlayOneShot(buttonClick_Sfx);
    }

    public void PlayDieSound()
    {
       
        soundFxSource.PlayOneShot(die_Sfx);
    }
    
    public void PlayLoseShowVideo()
    {
        soundFxSource.PlayOneShot(lose_showVideo_sfx);
    }

    public void PlayCollectLineSound()
    {
        soundFxSource.PlayOneShot(collectLine_Sfx);
    }

    public void PlaySelectBlockSound()
    {
        soundFxSource.PlayOneShot(selectBlock_Sfx);
    }

    public void PlayDropBlockSound()
    {
        soundFxSource.PlayOneShot(dropBlock_Sfx);
    }

    public void PlayBlockSpawnFly()
    {
        soundFxSource.PlayOneShot(blockSpawnFly);
    }

    public void PlayBlockWrongSound()
    {
        soundFxSource.PlayOneShot(blockWrong);
    }

    public void PlayRotateSound()
    {
        soundFxSource.PlayOneShot(rotateBlock_Sfx);
    }

    #endregion
}

/*
 * Plays the game's music and sound effects through an XACT audio engine, wave bank and sound bank,
 * turning enum values into cue names by array index. One main music cue and one override cue are
 * kept; the override pauses the main tune, and stopping the override resumes it. Initialize must
 * run before any play call, because the banks are null until then, and Update must be called every
 * frame to keep the engine running. The enable flags only decide whether a cue is played; cues are
 * still fetched while disabled, so switching MusicEnabled back on can start them later.
 */
namespace Inferno
{
	using System;
	using Microsoft.Xna.Framework.Audio;

	public class AudioManager
	{
		public enum Sound
		{
			Bump,
			ExitActivated,
			Explo,
			Fire,
			FireLastBullet,
			Laser,
			Pickup2,
			Pickup,
			PickupAmmo,
			PickupEnergy,
			PickupKey,
			PickupLaser,
			PickupLife,
			PickupPower,
			PickupShield,
			PickupSpeedup,
			PickupTime,
			RobotBump,
			Teleport,
			FireMega1,
			FireMega2,
			Plink,
			TimeAlarm
		}

		public enum Tune
		{
			TitleMusic,
			Zone1Intro,
			Zone1Music,
			Zone2Intro,
			Zone2Music,
			Zone3Intro,
			Zone3Music,
			Zone4Intro,
			Zone4Music,
			Zone5Intro,
			Zone5Music,
			GameOver,
			HighScore,
			LevelComplete,
			BonusComplete,
			TimeWarning,
			EndMusic
		}

		private GameMain game;

		private AudioEngine audioEngine;

		private WaveBank waveBank;

		private SoundBank soundBank;

		private Cue music;

		private Cue overrideMusic;

		private bool soundEnabled, musicEnabled;

		/// <summary>
		/// Order must match the Sound enum because PlaySound indexes this array by the enum's
		/// integer value, e.g. Sound.Explo (2) selects "Explo".
		/// </summary>
		private string[] sounds = {
			"Bump",
			"ExitActivated",
			"Explo",
			"Fire",
			"FireLastBullet",
			"Laser",
			"Pickup2",
			"Pickup",
			"PickupAmmo",
			"PickupEnergy",
			"PickupKey",
			"PickupLaser",
			"PickupLife",
			"PickupPower",
			"PickupShield",
			"PickupSpeedup",
			"PickupTime",
			"RobotBump",
			"Teleport",
			"FireMega1",
			"FireMega2",
			"Plink",
			"TimeAlarm"
		};

		/// <summary>
		/// Order must match the Tune enum; PlayTune and PlayOverrideTune index this array by the
		/// enum's integer value.
		/// </summary>
		private string[] tunes = {
			"TitleMusic",
			"Zone1Intro",
			"Zone1Music",
			"Zone2Intro",
			"Zone2Music",
			"Zone3Intro",
			"Zone3Music",
			"Zone4Intro",
			"Zone4Music",
			"Zone5Intro",
			"Zone5Music",
			"GameOver",
			"HighScore",
			"LevelComplete",
			"BonusComplete",
			"TimeWarning",
			"EndMusic"
		};

		public AudioManager(GameMain game)
		{
			this.game = game;
			this.soundEnabled = true;
			this.musicEnabled = true;
		}

		public void Initialize()
		{
			audioEngine = new AudioEngine(@"Content\Audio\GameAudio.xgs");
			waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");
			soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");
			music = null;
		}

		public void Update()
		{
			audioEngine.Update();
		}

		/// <summary>
		/// The previous main cue is stopped at once, not faded. With music disabled the new cue is
		/// still fetched but not played, so the MusicEnabled setter can start it later. The
		/// override cue is left untouched.
		/// </summary>
		public void PlayTune(Tune tune)
		{
			if (music != null)
			{
				music.Stop(AudioStopOptions.Immediate);
			}
			Console.WriteLine("AudioManager: Starting tune " + tune);
			music = soundBank.GetCue(tunes[(int)tune]);
			if (musicEnabled)
			{
				music.Play();
			}
		}

		/// <summary>
		/// The main tune is paused rather than stopped so that StopOverrideTune can resume it from
		/// where it was.
		/// </summary>
		public void PlayOverrideTune(Tune tune)
		{
			if (music != null)
			{
				music.Pause();
			}
			overrideMusic = soundBank.GetCue(tunes[(int)tune]);
			if (musicEnabled)
			{
				Console.WriteLine("AudioManager: Playing override song " + tune);
				overrideMusic.Play();
			}
		}

		/// <summary>
		/// The override cue takes priority; the main tune is paused only when no override is
		/// active.
		/// </summary>
		public void PauseTune()
		{
			if (overrideMusic != null)
			{
				Console.WriteLine("AudioManager: Pausing override song");
				if (musicEnabled)
				{
					overrideMusic.Pause();
				}
			}
			else if (music != null)
			{
				Console.WriteLine("AudioManager: Pausing song");
				if (musicEnabled)
				{
					music.Pause();
				}
			}
		}

		public void ResumeTune()
		{
			if (overrideMusic != null)
			{
				Console.WriteLine("AudioManager: Resuming override song");
				if (musicEnabled)
				{
					overrideMusic.Resume();
				}
			}
			else if (music != null)
			{
				Console.WriteLine("AudioManager: Resuming song");
				if (musicEnabled)
				{
					music.Resume();
				}
			}
		}

		public void StopTune()
		{
			if (music != null)
			{
				Console.WriteLine("AudioManager: Stopping song");
				music.Stop(AudioStopOptions.Immediate);
				music = null;
			}
		}

		/// <summary>
		/// The main tune is resumed even when no override was active.
		/// </summary>
		public void StopOverrideTune()
		{
			if (overrideMusic != null)
			{
				Console.WriteLine("AudioManager: Stopping override song");
				overrideMusic.Stop(AudioStopOptions.Immediate);
				overrideMusic = null;
			}
			if (music != null)
			{
				if (musicEnabled)
				{
					music.Resume();
				}
			}
		}

		/// <summary>
		/// Only the main cue is checked; an override cue playing on its own does not count.
		/// </summary>
		public bool IsTunePlaying()
		{
			return music != null && music.IsPlaying;
		}

		/// <summary>
		/// The cue is returned even when sound is disabled and it was never played, so callers
		/// always get a non-null cue back from the bank.
		/// </summary>
		public Cue PlaySound(Sound sound)
		{
			Cue soundInstance = soundBank.GetCue(sounds[(int)sound]);
			if (soundEnabled)
			{
				soundInstance.Play();
			}
			return soundInstance;
		}

		public bool MusicEnabled
		{

			get
			{
				return this.musicEnabled;
			}

			set
			{
				this.musicEnabled = value;
				// Toggling acts on the override cue when one exists, otherwise on the main cue.
				Cue tune = overrideMusic != null ? overrideMusic : music;
				if (musicEnabled)
				{
					if (tune != null)
					{
						// A paused cue is resumed; a cue that was fetched while music was off and
						// never played is only prepared, so it is started with Play instead.
						if (tune.IsPaused)
						{
							tune.Resume();
						}
						else if (tune.IsPrepared)
						{
							tune.Play();
						}
					}
				}
				else
				{
					if (tune != null && tune.IsPlaying)
					{
						tune.Pause();
					}
				}
			}

		}

		public bool SoundEnabled
		{

			get
			{
				return soundEnabled;
			}

			set
			{
				soundEnabled = value;
			}

		}
	}
}

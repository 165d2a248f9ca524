/*
 * Keeps loaded background music and sound effects by name, plays them as SoundEffectInstance
 * objects and tracks how long they live. LoadMusic and LoadSfx must run before the matching Play
 * overload, because Play looks the name up in a dictionary and throws KeyNotFoundException for an
 * unknown name. Update, called every frame, disposes effect instances that have finished and
 * restarts a looped background track that has stopped. Volumes come from the shared configuration
 * as 0–100 values scaled to 0–1, and they are refreshed when the core volume-changed events fire.
 */
#region Usings

using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

#endregion

namespace Ultima.Manager
{
	public class AudioBank
	{
		#region Members

		Dictionary<string, SoundEffect> Musics;
		Dictionary<string, SoundEffect> Sfx;
		public List<SoundEffectInstance> Effects;
		public SoundEffectInstance BgMusic;

		int musicVolume;
		int sfxVolume;

		#endregion

		#region Constructor

		public AudioBank()
		{
			Musics = new Dictionary<string, SoundEffect>();
			Sfx = new Dictionary<string, SoundEffect>();
			Effects = new List<SoundEffectInstance>();
		}

		public void Initialize()
		{
			musicVolume = Core.Configurations["Music"];
			sfxVolume = Core.Configurations["Sfx"];

			// Removing before adding keeps each handler registered once even if Initialize runs
			// again.
			Core.MusicVolumeChanged -= musicVolumeChanged;
			Core.MusicVolumeChanged += musicVolumeChanged;

			Core.SfxVolumeChanged -= sfxVolumeChanged;
			Core.SfxVolumeChanged += sfxVolumeChanged;
		}

		public void LoadContent()
		{
		}

		public void LoadSfx(string sfxName)
		{
			//Trick per la riasseganizione in caso di chiave duplicata
			if (!Sfx.ContainsKey(sfxName))
			{
				// Assets come from the Sounds folder of the shared content manager.
				Sfx.Add(sfxName, Core.SharedCManager.Load<SoundEffect>("Sounds/" + sfxName));
			}
			else
			{
				Sfx[sfxName] = Core.SharedCManager.Load<SoundEffect>("Sounds/" + sfxName);
			}

		}

		public void LoadMusic(string musicName)
		{
			//Trick per la riasseganizione in caso di chiave duplicata
			if (!Musics.ContainsKey(musicName))
			{
				Musics.Add(musicName, Core.SharedCManager.Load<SoundEffect>("Musics/" + musicName));
			}
			else
			{
				Musics[musicName] = Core.SharedCManager.Load<SoundEffect>("Musics/" + musicName);
			}
		}
		#endregion

		#region Methods

		public void Update()
		{
			// Stopped instances are gathered first because removing from Effects inside its own
			// foreach would throw.
			List<SoundEffectInstance> del = new List<SoundEffectInstance>();
			foreach (SoundEffectInstance instance in Effects)
				if (instance.State == SoundState.Stopped)
					del.Add(instance);

			foreach (SoundEffectInstance remove in del)
			{
				Effects.Remove(remove);
				remove.Dispose();
			}

			if (BgMusic != null && !BgMusic.IsDisposed)
			{
				// A looped track that has reached Stopped is started again, while a track that is
				// not looped is dropped.
				if (BgMusic.State == SoundState.Stopped)
				{
					if (BgMusic.IsLooped)
					{
						BgMusic.Play();
					}
					else
					{
						BgMusic = null;
					}
				}
			}
		}

		public void Play(string musicName)
		{
			// Stopping first leaves only one background track; a configured volume of 75 becomes
			// 0.75.
			Stop();

			BgMusic = Musics[musicName].CreateInstance();
			BgMusic.IsLooped = true;
			BgMusic.Volume = Core.Configurations["Music"] / 100f;
			BgMusic.Play();
		}

		public void Play(string soundName, bool ignore3D)
		{
			// The new instance is the last element, so Count - 1 addresses it, and Update disposes
			// it once it stops.
			Effects.Add(Sfx[soundName].CreateInstance());
			Effects[Effects.Count - 1].Volume = Core.Configurations["Sfx"] / 100f;
			Effects[Effects.Count - 1].Play();
		}

		public void Play(string name, AudioListener listener, AudioEmitter emitter)
		{
			Effects.Add(Sfx[name].CreateInstance());
			Effects[Effects.Count - 1].Volume = Core.Configurations["Sfx"] / 100f;
			// Apply3D runs before Play so the sound is already positioned when it starts.
			Effects[Effects.Count - 1].Apply3D(listener, emitter);
			Effects[Effects.Count - 1].Play();
		}

		/// <summary>
		/// The stopped track is disposed, so Update does not start it again.
		/// </summary>
		public void Stop()
		{
			if (BgMusic != null && !BgMusic.IsDisposed)
			{
				BgMusic.Stop();
				BgMusic.Dispose();
			}
		}
		#endregion

		void musicVolumeChanged(object sender, System.EventArgs e)
		{
			if (BgMusic != null)
			{
				// Stop disposes BgMusic without clearing it, so this disposed check is needed.
				if (!BgMusic.IsDisposed)
				{
					BgMusic.Volume = Core.Configurations["Music"] / 100f;
				}
			}
		}

		void sfxVolumeChanged(object sender, System.EventArgs e)
		{
			if (Effects.Count == 0)
				return;

			float volume = Core.Configurations["Sfx"] / 100f;

			foreach (SoundEffectInstance instance in Effects)
			{
				if (!instance.IsDisposed)
				{
					instance.Volume = volume;
				}
			}
		}
	}
}

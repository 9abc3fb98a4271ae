/*
 * Starts this object's music clip on the shared MusicController at a moment that depends on the
 * active region's name. In the two boss regions Update polls each frame until the region's
 * boss-intro cinema is not playing; in the chapter 5 outro region it plays at once; in any other
 * region Update never activates. mActivated ends the polling once a start has happened. A
 * checkpoint save can also start the clip while it is not yet activated, with its own rule for the
 * boss regions.
 */
using UnityEngine;

public class BackgroundMusicController : MonoBehaviour, ICheckPointSupport
{
	/// <summary>
	/// Its asset name matters: in the boss regions a name containing "intro" is handled one way by
	/// Update and another by OnCheckPointSave.
	/// </summary>
	public AudioClip mMusicClip = null;

	/// <summary>
	/// Set only by Update and never cleared here; OnCheckPointRestore is empty.
	/// </summary>
	private bool mActivated = false;

	public void OnCheckPointRestore ()
	{
	}
	
	protected virtual void Update ()
	{
		if (mActivated == false)
		{
			bool play = false;
			string ch_name = "None";
			// Without a chapterBaseLoader, ch_name stays "None", matches none of the cases below,
			// and Update keeps polling every frame.
			chapterBaseLoader cbl = Onslaught.Instance.ActiveChapter.GetComponent<chapterBaseLoader>();
            if (cbl != null)
            {
                // Lowercased so the comparisons below match whatever case RegionName uses.
                ch_name = cbl.RegionName.ToLower();
            }

			if ((ch_name == "chapter3_region3") || (ch_name == "chapter4_region3")) 
			{
				// should wait for the cinema to start playing.
				GameObject region = GameObject.FindWithTag("Region");
				if (region != null)
				{
					Transform cinemas_parent = region.transform.FindChild("Cinematics");
					if (cinemas_parent != null)
					{
						Transform ready_cinema_parent = null;
						if (ch_name == "chapter3_region3")
						{
							ready_cinema_parent = cinemas_parent.FindChild("Cinema 3-3 - Boss Intro");
						}
						else if (ch_name == "chapter4_region3")
						{
							ready_cinema_parent = cinemas_parent.FindChild("Cinema 4-3 - Boss Intro");
						}
						
						if (ready_cinema_parent != null)
						{
							GameObject cinema_GO = ready_cinema_parent.gameObject;
							if (cinema_GO != null)
							{
								CinemaController cc = cinema_GO.GetComponent<CinemaController>();
								if (cc != null)
								{
									// The check passes on any frame where the cinema is not
									// playing; play marks the controller activated even when an
									// intro clip is deliberately not started.
									if (cc.IsPlaying == false)
									{
										play = true;

										// only move onto the "boss part" of the music after the intro has finished.
										string name = mMusicClip.name.ToLower();
										// An intro clip is left alone here; in this class only
										// OnCheckPointSave plays it, and only while the cinema is
										// running.
										if (name.Contains("intro"))
										{
											// don't change any music at all.
										}
										else
										{
											Onslaught.Instance.MusicController.Play(mMusicClip, 0.0f);
										}
									}
								}
							}
						}
					}
				}
			}


			// No cinema check for this region: the clip starts on the first Update.
			if (ch_name == "chapter5_region2_outro") 
			{
				play = true;
				Onslaught.Instance.MusicController.Play(mMusicClip, 0.0f);
			}

			if (play == true)
			{
				mActivated = true;
			}
		}
	}

	public void OnCheckPointSave ()
	{
		// Only acts while Update has not activated, and does not set mActivated itself, so Update
		// may still call Play later.
		if (mActivated == false)
		{
			string ch_name = "None";
			chapterBaseLoader cbl = Onslaught.Instance.ActiveChapter.GetComponent<chapterBaseLoader>();
			if (cbl != null)
			{
				ch_name = cbl.RegionName.ToLower();
			}
			
			if ((ch_name == "chapter3_region3") || (ch_name == "chapter4_region3")) 
			{
				// should wait for the cinema to start playing.
				GameObject region = GameObject.FindWithTag("Region");
				if (region != null)
				{
					Transform cinemas_parent = region.transform.FindChild("Cinematics");
					if (cinemas_parent != null)
					{
						Transform ready_cinema_parent = null;
						if (ch_name == "chapter3_region3")
						{
							ready_cinema_parent = cinemas_parent.FindChild("Cinema 3-3 - Boss Intro");
						}
						else if (ch_name == "chapter4_region3")
						{
							ready_cinema_parent = cinemas_parent.FindChild("Cinema 4-3 - Boss Intro");
						}
						
						if (ready_cinema_parent != null)
						{
							GameObject cinema_GO = ready_cinema_parent.gameObject;
							if (cinema_GO != null)
							{
								CinemaController cc = cinema_GO.GetComponent<CinemaController>();
								if (cc != null)
								{
									if (cc.IsPlaying == true)
									{
										// only move onto the "boss part" of the music after the intro has finished.
										string name = mMusicClip.name.ToLower();
										if (name.Contains("intro"))
										{
											Onslaught.Instance.MusicController.Play(mMusicClip, 0.0f);
										}
										else
										{
											// don't change any music at all.
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				// Any region other than the two boss regions, including "None" when no
				// chapterBaseLoader exists, starts the clip immediately at save time.
				Onslaught.Instance.MusicController.Play(mMusicClip, 0.0f);
			}			
		}
	}
}

/*
 * Converts between the level editor's on-screen objects and two sequence files whose paths are
 * stored in LoadSceneHelper under "sequence" (the main file) and "seb" (the secondary file). save
 * waits until both loaders have set their finished flags. It then gathers placed DraggableObjects,
 * stars and dust into two event lists, fills header entries from LoadSceneHelper, and writes both
 * files through SequenceParser. loadSEQ and loadSEB read the files back, create prefabs for each
 * valid event, and copy selected headers into LoadSceneHelper so a later save can write them out
 * again. All three coroutines share state through the CreatorUI reference, chiefly fastLoad and
 * the finishedLoading flags.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

class TrackSave : MonoBehaviour 
{
	/// <summary>
	/// Editor state used by every method here; it must be assigned before any coroutine starts.
	/// </summary>
	public CreatorUI ui;

	/// <summary>
	/// Coroutine. It sets ui.saveFinished after the copy step, even when the copy throws, but never
	/// when writing the temporary file fails.
	/// </summary>
	public IEnumerator save()
	{
		// Setting fastLoad while waiting stops the loaders from pausing between objects, so they
		// finish sooner; saving earlier would miss objects not yet created.
		while (!(ui.finishedLoadingOfSEQ && ui.finishedLoadingOfSEB)) {
			ui.fastLoad = true;
			yield return new WaitForEndOfFrame ();
		}
		// The zones are activated because FindObjectsOfType returns only active objects, and the
		// placed objects live inside these zones.
		ui.SEBZone.SetActive ( true );
		ui.SEQZone.SetActive ( true );
		ui.DustZone.SetActive (true);
		// Main-sequence and secondary events go to separate files, so they are collected in
		// separate lists.
		List<Event> listOfEvents = new List<Event> ();
		List<Event> listOfSEBEvents = new List<Event> ();
		
		// A speed event at time 0 always heads the main list; loadSEQ turns it back into the
		// initial speed rather than an object.
		Event initialSpeedEvent = new Event();
		initialSpeedEvent.setTime ( 0 );
		initialSpeedEvent.setType (EventType.SPEED);
		initialSpeedEvent.setSpeed (ui.getInitialSpeed() );
		listOfEvents.Add ( initialSpeedEvent );
		
		bool endFound = false;
		float timeOfEnd = float.MaxValue;
		
		foreach ( DraggableObject dobj in FindObjectsOfType<DraggableObject>() ) {
			if (!dobj.isInMenu ()) {
				// Each object's time is recomputed from its x position, in milliseconds: a
				// position that maps to 12.3456 s becomes 12346.
				dobj.eventObj.setTime ( Mathf.RoundToInt( ui.soundwaveScript.getTimeByPosition (dobj.transform.localPosition.x)*1000f ));
				// Once an END is found, objects visited later at or after its time are dropped;
				// objects visited before it are kept, because the order is whatever
				// FindObjectsOfType returns.
				if (endFound && dobj.eventObj.getTime() >= timeOfEnd) {
					continue;
				}
				if ( dobj.eventObj.validate() ) {
					if (dobj.eventObj.getType() == EventType.END) {
						// An END past the clip length is skipped and does not count as the end.
						if (dobj.eventObj.getTime() > ui.musicPlayer.clip.length*1000f){
							continue;
						}
						endFound = true;
						timeOfEnd = dobj.eventObj.getTime();
					}
					// isFromSEB decides which file receives the event.
					if ( !dobj.isFromSEB ) {
						listOfEvents.Add ( dobj.eventObj );
					} else {
						listOfSEBEvents.Add ( dobj.eventObj );
					}
				} 
			}
		}
		
		// With no END, one is created one second before the clip ends, in zone 3: a 95.4 s clip
		// gives 94400 ms.
		if ( !endFound ) {
			Event newEvent = new Event();
			newEvent.setTime (Mathf.RoundToInt( 1000 * ui.musicPlayer.clip.length - 1000  ) );
			newEvent.setType ( EventType.END );
			newEvent.setZone ( 3 );
			if ( newEvent.validate () ) {
				listOfEvents.Add ( newEvent );
			}
		}
		
		// The four star lists are read in parallel by index, so each must hold at least
		// starTimes.Count entries; a negative time marks an entry to skip.
		List<float>		starTimes = StarsCreator.getListOfStarsTime();
		List<int>   	starZones = StarsCreator.getListOfStarsPosition();
		List<int>   	starDurations = StarsCreator.getListOfStarsDuration();
		List<int>   	starFinishes = StarsCreator.getListOfStarsFinish();
		for ( int i = 0; i < starTimes.Count; i++ ) {
			if (starTimes[i] < 0){
				continue;
			}
			Event newEvent = new Event();
			newEvent.setTime ( (long) Mathf.Round (starTimes[i]*1000) );
			newEvent.setType ( EventType.STAR );
			newEvent.setZone ( starZones[i] );
			// Duration is carried in the ID field and finish in the scale field; loadSEQ reads
			// them back from the same fields.
			newEvent.setID ( starDurations[i] );
			newEvent.setScale( starFinishes[i] );
			if (newEvent.validate()){
				listOfEvents.Add ( newEvent );
			}
		}
		// Dust maps a time in seconds to a zone. Negative zones are skipped, times are rounded up
		// to whole milliseconds (1.2341 s becomes 1235), and dust is added without validate.
		Dictionary<float,float> allOfDust = ui.skate.getDust ();
		foreach (float t in allOfDust.Keys ) {
			if ( allOfDust[t] < 0 ) {
				continue;
			}
			Event newDustEvent = new Event ();
			newDustEvent.setTime ( Mathf.CeilToInt(1000f*t) );
			newDustEvent.setType ( EventType.DUST );
			newDustEvent.setZone ( allOfDust[t] );
			listOfEvents.Add (newDustEvent);
		}
		
		// The kit is stored one-based; loadSEB subtracts 1 when it reads the time-0 KIT event.
		Event initialKitEvent = new Event();
		initialKitEvent.setTime ( 0 );
		initialKitEvent.setType (EventType.KIT);
		initialKitEvent.setKit (ui.indiceVisual + 1);
		listOfSEBEvents.Add ( initialKitEvent );
		
		
		SequenceParser sp = new SequenceParser ();
		
		// Headers kept from the last load, when present, serve as the base for the entries added
		// below.
		if ( ui.seqHeaders != null) {
			sp.setHeaderData ( ui.seqHeaders );
		}
		// These three entries are written only when that marker key exists in LoadSceneHelper.
		if ( LoadSceneHelper.Instance.KeyExists ("iTunes") ) {
			if ( LoadSceneHelper.Instance.KeyExists ("m4a") ) {
				sp.addHeaderEntry ("m4a", LoadSceneHelper.Instance.GetData("m4a", null).ToString());
			}
			if ( LoadSceneHelper.Instance.KeyExists ("Album") ) {
				sp.addHeaderEntry ("Album", LoadSceneHelper.Instance.GetData("Album", null).ToString());
			}
			if ( LoadSceneHelper.Instance.KeyExists ("BPM") ) {
				sp.addHeaderEntry ("BPM", LoadSceneHelper.Instance.GetData("BPM", null).ToString());
			}
					
		}
		if ( LoadSceneHelper.Instance.KeyExists ("Genre") ) {
			sp.addHeaderEntry ("Genre", LoadSceneHelper.Instance.GetData ("Genre", null).ToString());
		}
		// The track-ID header is always written, and is empty when no value is stored.
		if ( LoadSceneHelper.Instance.KeyExists ("iTunesTrackID") ) {
			sp.addHeaderEntry ("iTunesTrackID", LoadSceneHelper.Instance.GetData ("iTunesTrackID", null).ToString());
		} else {
			sp.addHeaderEntry ("iTunesTrackID", string.Empty );
		}
		if ( LoadSceneHelper.Instance.Data.ContainsKey ("iTunesTitle") ) {
			sp.addHeaderEntry ("iTunesTitle", LoadSceneHelper.Instance.GetData("iTunesTitle", null).ToString());
		}
		if ( LoadSceneHelper.Instance.Data.ContainsKey ("Shared") ) {
			sp.addHeaderEntry ("Shared", "1");
		}
		// Artist falls back to Remote_Name when it differs from its default, and to a fixed
		// placeholder otherwise; Author below follows the same Remote_Name rule.
		if ( LoadSceneHelper.Instance.KeyExists ("Artist") ) {
			sp.addHeaderEntry ("Artist", LoadSceneHelper.Instance.GetData ("Artist", null).ToString());
		} else if ((string) LoadSceneHelper.Instance.GetData("Remote_Name", "Playtracker") != "Playtracker") {
			sp.addHeaderEntry ("Artist",	LoadSceneHelper.Instance.GetData("Remote_Name", "Playtracker").ToString() );
		} else {
			sp.addHeaderEntry ("Artist", "Unregistred");
		}
		
		sp.addHeaderEntry ("Title", ui.songTitle.text );
		
		if ( (string)LoadSceneHelper.Instance.GetData("Remote_Name", "Playtracker" ) != "Playtracker" ) {
			sp.addHeaderEntry ("Author", LoadSceneHelper.Instance.GetData("Remote_Name", "Playtracker" ).ToString() );
		} else {
			sp.addHeaderEntry ("Author", "Unregistred");
		}
		
		// The visual that loadSEQ stored is written back once and then removed from
		// LoadSceneHelper.
		if ( LoadSceneHelper.Instance.KeyExists("AncientVisual") ) {
			sp.addHeaderEntry ( "Visual", LoadSceneHelper.Instance.GetData("AncientVisual", null).ToString() );
			LoadSceneHelper.Instance.Remove ("AncientVisual");
		}
		// Sequences under persistentDataPath/Levels/ keep their stored mp3 path. Others point to a
		// cached audio file under the @DATA@ placeholder, using .wav when m4a data exists.
		if ( LoadSceneHelper.Instance.GetData("sequence", null).ToString().StartsWith(Application.persistentDataPath + "/Levels/")) {
			sp.addHeaderEntry ( "mp3Path", LoadSceneHelper.Instance.GetData("mp3", null).ToString());
		} else {
			if ( LoadSceneHelper.Instance.KeyExists ("m4a") ) {
				sp.addHeaderEntry ( "mp3Path", "file://@DATA@/cache.wav");
			} else {
				sp.addHeaderEntry ( "mp3Path", "file://@DATA@/cache.mp3");
			}
		}
		
		if ( LoadSceneHelper.Instance.KeyExists ("SC_ID") ) {
			sp.addHeaderEntry ( "SoundCloudID", LoadSceneHelper.Instance.GetData("SC_ID", null).ToString() );
		}
		if ( LoadSceneHelper.Instance.KeyExists ("artWorkURL") ) {
			sp.addHeaderEntry ( "artWorkURL", LoadSceneHelper.Instance.GetData("artWorkURL", null).ToString() );
		}
		// The road shape is written as the eleven entries Shape0 to Shape10, and any single Shape
		// entry is removed, so only the eleven-value form remains.
		for ( int i = 0; i < 11; i++ ) {
			sp.addHeaderEntry ("Shape"+i, ui.getRoadShape()[i].ToString()  );
		}
		if ( sp.getHeaderData ().ContainsKey ("Shape") ) {
			sp.getHeaderData ().Remove ("Shape");
		}
		sp.addHeaderEntry ( "seb", LoadSceneHelper.Instance.GetData ("seb", null).ToString() );
		// Duration is the clip length rounded to whole seconds.
		sp.addHeaderEntry ( "Duration", Mathf.RoundToInt(ui.musicPlayer.clip.length).ToString() );
		if ( LoadSceneHelper.Instance.KeyExists ("SCContributor") ) {
			sp.addHeaderEntry ( "SCContributor", LoadSceneHelper.Instance.GetData ("SCContributor", null).ToString() );
		}
		sp.setListOfEvents ( listOfEvents );
		// In stored paths, @DATA@ stands for Application.persistentDataPath.
		sp.writeToFile ( LoadSceneHelper.Instance.GetData("sequence", null).ToString().Replace ("@DATA@", Application.persistentDataPath) );
		
		// The secondary file uses a fresh parser, so it carries only the three title headers
		// below.
		sp = new SequenceParser ();
		sp.setListOfEvents ( listOfSEBEvents );
		
		sp.addHeaderEntry ("Title", ui.songTitle.text );
		sp.addHeaderEntry ("Artist", ui.songTitle.text );
		sp.addHeaderEntry ("Author", ui.songTitle.text );
		// The file is written to a temporary path and copied over the target only if that
		// succeeds, so a failed write leaves the target untouched; the temporary file is deleted
		// after the copy attempt.
		if ( !sp.writeToFile (Application.persistentDataPath + "/tmp") ) {
			ui.displayPopUpError("Failed to save track ! (Error 1)");
			
		} else {
			 try{
				File.Copy( Application.persistentDataPath + "/tmp", LoadSceneHelper.Instance.GetData("seb", null).ToString().Replace ("@DATA@", Application.persistentDataPath) , true );
				 
			 } catch {
			 	ui.displayPopUpError("Failed to save track ! (Error 2)");
			 }
				File.Delete ( Application.persistentDataPath + "/tmp" );
				ui.saveFinished = true;
		}
	}
	/// <summary>
	/// Coroutine that recreates secondary objects under SEBZone. ELEMENT events use the shape
	/// prefab for their obstacle type, and every other type uses the custom-command prefab.
	/// finishedLoadingOfSEB, which save waits on, is set at the end.
	/// </summary>
	public IEnumerator loadSEB () {
		Dictionary<ObstacleType, DraggableObject> sebPrefabs = new Dictionary<ObstacleType, DraggableObject> () {{ObstacleType.SQUARE, ui.prefabSEBSquare}, {ObstacleType.CIRCLE, ui.prefabSEBCircle},
				{ObstacleType.TRIANGLE_UP, ui.prefabSEBTriangleUp}, {ObstacleType.TRIANGLE_DOWN, ui.prefabSEBTriangleDown}};

		SequenceParser parser = new SequenceParser ();
		parser.readSEB  ( LoadSceneHelper.Instance.GetData("seb", null).ToString().Replace ("@DATA@", Application.persistentDataPath) );
		List<Event> listOfEvents = parser.getListOfEvents ();
	
		bool yieldOneFrameOutOfTwo = true;
		
		foreach ( Event e in listOfEvents ) {
			if ( !e.validate () ) {
				continue;
			}
	
			// The time-0 KIT event restores the visual index instead of creating an object.
			if ( e.getTime() == 0 && e.getType () == EventType.KIT ) { //  Configuration de depart de kit
				ui.indiceVisual = e.getKit()-1;
				continue;
			}
		
	
			// An obstacle type missing from sebPrefabs makes the indexer throw
			// KeyNotFoundException.
			DraggableObject newSeb = Instantiate ( e.getType()!= EventType.ELEMENT ? ui.prefabSEBCustomCommand : sebPrefabs[e.getObstacleType()] );	
			newSeb.transform.SetParent ( ui.SEBZone.transform );
			newSeb.setGameZone (ui.soundwaveScript);
			newSeb.setSize (true); 
			newSeb.setPosition ( e.getTime()/1000F, e.getZone(), e.getType(), e.getObstacleType() );
			newSeb.eventObj = new Event(e);
			newSeb.setCustomText (newSeb.eventObj);
			newSeb.eventType = e.getType();
			newSeb.obstacleType = e.getObstacleType();
			
			
			// The flag flips on every created object, so with six objects the coroutine pauses
			// after the 1st, 3rd and 5th; with fastLoad it never pauses.
			yieldOneFrameOutOfTwo = !yieldOneFrameOutOfTwo;
			if ( !ui.fastLoad  && !yieldOneFrameOutOfTwo) {
				yield return new WaitForSeconds(0);
			}
			
		
		}
		ui.finishedLoadingOfSEB = true;
	}
	
	
	/// <summary>
	/// Coroutine that rebuilds the main sequence. It applies road shape and genre, copies selected
	/// headers into LoadSceneHelper for a later save, and creates objects under SEQZone, using the
	/// Fast prefabs when fastLoad is set. Only the first END within the clip length is kept, and
	/// later events at or after its time are skipped.
	/// </summary>
	public IEnumerator loadSEQ ()
	{
		Dictionary<ObstacleType, DraggableObject> fastObstaclePrefabs = new Dictionary<ObstacleType, DraggableObject> () 
			{{ObstacleType.SQUARE, ui.prefabSquareTwoZonesFast}, {ObstacleType.CIRCLE,ui.prefabCircleFast},
			{ObstacleType.TRIANGLE_UP, ui.prefabTriangleUpFast}, {ObstacleType.TRIANGLE_DOWN, ui.prefabTriangleDownFast}};

		SequenceParser parser = new SequenceParser ();
		bool fileRead = parser.readSEQ  ( LoadSceneHelper.Instance.GetData("sequence", null).ToString().Replace("@DATA@", Application.persistentDataPath) );
		bool yieldOneFrameOutOfTwo = true;
		bool endFounded = false;
		float timeOfEnd = float.MaxValue;
		

    	
		// If the file cannot be read, no events load, but an END object is still created below.
		if ( fileRead ) {
			Dictionary< string, string> headers = parser.getHeaderData();
			bool newShape = true;
			// The eleven-value shape is used only when all of Shape0 to Shape10 exist. A parse
			// failure in any of them falls back to shape 1, as does an unparsable single Shape
			// value.
			for ( int i = 0; i < 11; i++ ) {
				if ( !headers.ContainsKey ("Shape"+i) ) {
					newShape = false;
					break;
				}
			}
			if ( newShape ) {
				float[] s = new float[11];
				try {
					for ( int i = 0; i < 11; i++ ) {
						s[i] = float.Parse (headers ["Shape"+i]);
					}
					ui.setRoadShape (s);
				} catch {
					ui.setRoadShape (1);
				}
			} else if ( headers.ContainsKey ("Shape") ) {
				try{
					ui.setRoadShape( int.Parse ( headers ["Shape"] )  );
				} catch {
					ui.setRoadShape (1);
				}
			}
			// Genre is taken from LoadSceneHelper, defaulting to "0", rather than from the file
			// headers.
			ui.setGenre ( (string) LoadSceneHelper.Instance.GetData("Genre", "0") );



			if ( headers.ContainsKey ("Shape") ) {
				headers.Remove ("Shape");
			}
			if ( headers.ContainsKey ("Shared") ) {
				LoadSceneHelper.Instance.Add("Shared", "1");
			}
			if ( headers.ContainsKey("SoundCloudID") ) {
				LoadSceneHelper.Instance.Add ("SC_ID", headers["SoundCloudID"]);
			}
			if ( headers.ContainsKey("iTunesTrackID") ) {
				LoadSceneHelper.Instance.Add ("iTunesTrackID", headers["iTunesTrackID"] );
			}
			if ( headers.ContainsKey ("iTunesTitle") ) {
				LoadSceneHelper.Instance.Add ("iTunesTitle", headers["iTunesTitle"]);
			}
			if ( headers.ContainsKey("Artist") ) {
				LoadSceneHelper.Instance.Add("Artist", headers["Artist"]);
			} 
			if ( headers.ContainsKey("Visual") ) {
				LoadSceneHelper.Instance.Add ("AncientVisual", headers["Visual"]);
			}
			if ( headers.ContainsKey("SCContributor") ) {
				LoadSceneHelper.Instance.Add ("SCContributor", headers["SCContributor"]);
			}
			if ( headers.ContainsKey("artWorkURL") ) {
				LoadSceneHelper.Instance.Add ("artWorkURL", headers["artWorkURL"]);
			}
   			List<Event> listOfEvents = parser.getListOfEvents ();
   			
   			
   			bool oneDustOnTwo = true;
   			
   			int toLoadBeforeYeld = 10;
			for ( int i = 0; i < listOfEvents.Count; i++ ) {
				// The copy is the one validated, but the end-time filter reads the original list
				// entry.
				Event e = new Event(listOfEvents[i]);
				if ( !e.validate () ) {
      				continue;
      			}
   
				if (endFounded && listOfEvents[i].getTime() >= timeOfEnd ){
					continue;
				}
				
				
				DraggableObject newDO = null;
				switch ( e.getType()) {
					case EventType.DUST :
			
						// Successive dust events receive true, false, true and so on as the second
						// argument.
						ui.skate.addDust ( e, oneDustOnTwo );
						oneDustOnTwo = !oneDustOnTwo;
						break;
					case EventType.OBSTACLE :
						if (ui.fastLoad) {
							newDO = Instantiate ( fastObstaclePrefabs[e.getObstacleType()] );
						} else {
							newDO = Instantiate ( getPrefab(e));
						}
						newDO.obstacleType = e.getObstacleType();
						// Only obstacles with a positive ID receive custom text.
						if (e.getID() > 0)
						{
							newDO.setCustomText(e);
						}
						break;
					case EventType.STAR : 
						// When the stars grid is hidden, it is turned on just long enough for
						// addStar to run on an active object, then hidden again.
						if (!ui.starsGrid.gameObject.activeSelf) {
							ui.starsGrid.gameObject.SetActive ( true );
							// Scale is rounded to the nearest integer by adding 0.5 before
							// truncating: 2.6 becomes 3.
							ui.starsGrid.GetComponent<StarsCreator>().addStar( e.getTime()/1000F, (int) e.getZone(), e.getID(), (int) (e.getScale()+0.5f) );
							ui.starsGrid.gameObject.SetActive( false );
						} else {
							ui.starsGrid.GetComponent<StarsCreator>().addStar( e.getTime()/1000F, (int) e.getZone(), e.getID(), (int) (e.getScale()+0.5f) );
						}
						break;
					case EventType.END :
						if (endFounded)
							break;
							
						// An END past the clip length is dropped with continue, which also skips
						// the shared setup and the pause step for this event.
						if (e.getTime() > ui.musicPlayer.clip.length*1000f ) {
							continue;
						}
						if ( ui.fastLoad ) {
							newDO = Instantiate ( ui.prefabCustomCommandFast );
						} else {
							newDO = Instantiate ( ui.prefabCustomCommand );
						}
						newDO.eventObj = new Event ( e );
						newDO.setCustomText (newDO.eventObj);
						newDO.eventType = EventType.END;
						timeOfEnd = newDO.eventObj.getTime ();
						endFounded = true;
						
						break;
					case EventType.SPEED :
					case EventType.BORDER :
					case EventType.NO_BORDER :
					case EventType.ANGLE :
					case EventType.DAYTIME :
					case EventType.WEATHER :
					case EventType.SHAKE :
					case EventType.TUTO :
						
						// A time-0 speed event sets the initial speed instead of creating an
						// object, matching the event save always writes first.
						if ( e.getType () == EventType.SPEED && e.getTime () == 0 ) {
							ui.setInitialSpeed(Mathf.RoundToInt(e.getSpeed()));
							break;
						}
						if ( ui.fastLoad ) {
							newDO = Instantiate ( ui.prefabCustomCommandFast );
						} else {
							newDO = Instantiate ( ui.prefabCustomCommand );
						}
						newDO.eventObj = new Event ( e );
						newDO.setCustomText (newDO.eventObj );
						break;
				} if ( newDO != null ) {
					newDO.transform.SetParent ( ui.SEQZone.transform );
					newDO.setGameZone ( ui.soundwaveScript );
					newDO.eventObj = new Event ( e );
					newDO.eventType = e.getType();
					newDO.obstacleType = e.getObstacleType ();
					if ( newDO.eventObj.getObstacleType () ==ObstacleType.TRIANGLE_UP ) {
						newDO.eventObj.setZone( 1 );
					} else if ( newDO.eventObj.getObstacleType () ==ObstacleType.TRIANGLE_DOWN || ( newDO.eventObj.getObstacleType () ==ObstacleType.CIRCLE && newDO.eventObj.getSize() == 5) ) {
						newDO.eventObj.setZone( 5 );
					
					} else {
						newDO.eventObj.setZone( e.getZone() );
					}
				
					newDO.setPosition ( newDO.eventObj.getTime() /1000f, newDO.eventObj.getZone() , newDO.eventObj.getType(), newDO.eventObj.getObstacleType() );
					newDO.setUpDragObj ( true, true );
					
				}
				if ( toLoadBeforeYeld > 10 ) {
					toLoadBeforeYeld--;
				} else {
					// Same alternating pause as in loadSEB, so the editor stays responsive while
					// loading.
					yieldOneFrameOutOfTwo = !yieldOneFrameOutOfTwo;
					if ( !ui.fastLoad  && !yieldOneFrameOutOfTwo ) {
						yield return new WaitForEndOfFrame();
					}
				}
			}
		}
		// With no END kept, a default one is placed one second before the clip ends, rounded up: a
		// 95.4001 s clip gives 94401 ms.
		if (!endFounded) {
			Event endEvent = new Event ();
			endEvent.setTime (Mathf.CeilToInt(1000*ui.musicPlayer.clip.length) - 1000); 
			endEvent.setType (EventType.END);
			endEvent.setZone ( 3 );

			DraggableObject endDO = null;
			if ( ui.fastLoad ) {
				endDO = Instantiate ( ui.prefabCustomCommandFast );
			} else {
				endDO = Instantiate ( ui.prefabCustomCommand );
			}
			endDO.eventObj = new Event ( endEvent );
			endDO.eventType  = EventType.END;
			endDO.setCustomText (endDO.eventObj);
			endDO.transform.SetParent ( ui.SEQZone.transform );
			endDO.setGameZone ( ui.soundwaveScript );
			endDO.setPosition ( endDO.eventObj.getTime()/1000F, endDO.eventObj.getZone(), endDO.eventObj.getType(), endDO.eventObj.getObstacleType() );
			endDO.setUpDragObj ( true, false );
		}
		
		ui.finishedLoadingOfSEQ = true;
		if ( !ui.fastLoad ) {
			// When not fast-loading, every star image gets grayCoef for its red, green and blue
			// channels and keeps its alpha.
			StarDrag[] theStars = FindObjectsOfType<StarDrag>();
			for ( int i = 0; i < theStars.Length; i++ ) {
				theStars[i].GetComponent<UnityEngine.UI.Image>().color = new Color( 
						ui.grayCoef, ui.grayCoef, ui.grayCoef, theStars[i].GetComponent<UnityEngine.UI.Image>().color.a
					);
			}
		}
	}
	
	/// <summary>
	/// Picks the detailed prefab: squares by size 1 or 2, circles by size 1, 2 or 5, and triangles
	/// by direction. Any other size throws KeyNotFoundException.
	/// </summary>
	public DraggableObject getPrefab ( Event e ) {
		Dictionary<ObstacleType, DraggableObject> obstaclePrefabs = new Dictionary<ObstacleType, DraggableObject> () 
			{{ObstacleType.SQUARE, ui.prefabsSeqSquares[0]}, {ObstacleType.CIRCLE,ui.prefabsSeqCircles[0]},
			{ObstacleType.TRIANGLE_UP, ui.prefabTriangleUp}, {ObstacleType.TRIANGLE_DOWN, ui.prefabTriangleDown}};
		
		Dictionary<int, DraggableObject> squarePrefabs = new Dictionary<int,DraggableObject>() 
			{{1, ui.prefabsSeqSquares[0]}, {2, ui.prefabsSeqSquares[1] }};
		Dictionary<int, DraggableObject> circlePrefabs = new Dictionary<int,DraggableObject>() 
			{{1, ui.prefabsSeqCircles[0]}, {2, ui.prefabsSeqCircles[1] }, {5, ui.prefabsSeqCircles[2]}};
		
		if ( e.getObstacleType() == ObstacleType.SQUARE ) {
			return squarePrefabs[e.getSize()];
		} else if ( e.getObstacleType() == ObstacleType.CIRCLE  ) {
			return circlePrefabs[e.getSize()];
		} else {
			return obstaclePrefabs[e.getObstacleType()];
		}
	}
	
	/// <summary>
	/// Lets callers poll whether save has finished.
	/// </summary>
	public bool isSaveFinished (){
		return ui.saveFinished;
	}
	
}

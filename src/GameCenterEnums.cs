//---------------------------------------
// Basic Game Center Enums
//--------------------------------------


 	public enum GK_TimeSpan {
		/// <summary>
		/// Same names and values, 0 to 2, as GPBoardTimeSpan in SharedTypes.
		/// </summary>
		TODAY = 0,
		WEEK = 1,
		ALL_TIME = 2
	}
	
	public enum GK_PhotoSize {
		GKPhotoSizeSmall = 0,
		GKPhotoSizeNormal = 1
	}
	
	/// <summary>
	/// FRIENDS is 0 and GLOBAL is 1 here, the reverse of GPCollectionType, so casting between the
	/// two swaps their meaning.
	/// </summary>
	public enum GK_CollectionType {
		FRIENDS = 0,
		GLOBAL = 1
	}

	/// <summary>
	/// Multiplayer.
	/// </summary>

	public enum GK_MatchSendDataMode {
		RELIABLE = 0,
		UNRELIABLE = 1
	}

	public enum GK_MatchType {
		TurnBased = 0,
		RealTime = 1
	}

	//--------------------------------------
	// Turn Based Multiplayer
	//--------------------------------------

	public enum GK_InviteRecipientResponse {
		Accepted = 0,
		Declined = 1,
		Failed = 2,
		Incompatible = 3,
		UnableToConnect = 4,
		NoAnswer = 5,
	}

	/// <summary>
	/// Unknown is 0, so a default status reads as Unknown.
	/// </summary>
	public enum GK_TurnBasedMatchStatus {
		Unknown = 0,
		Open = 1,
		Ended = 2,
		Matching = 3,
	}
	
	public enum GK_TurnBasedParticipantStatus {
		Unknown = 0,
		Invited = 1,
		Declined = 2,
		Matching = 3,
		Active = 4,
		Done = 5,
	}
	
	/// <summary>
	/// First to Fourth take 6 to 9, after the six values None to TimeExpired.
	/// </summary>
	public enum GK_TurnBasedMatchOutcome {
		None = 0,
		Quit = 1,
		Won = 2,
		Lost = 3,
		Tied = 4,
		TimeExpired = 5,
		First = 6,
		Second = 7,
		Third = 8,
		Fourth = 9,
	}

	/// <summary>
	/// Unknown is 0 and is the default state.
	/// </summary>
	public enum GK_PlayerConnectionState {
		Unknown = 0,
		Connected = 1,
		Disconnected = 2
	}

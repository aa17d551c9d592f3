public enum InitialCardType {
	/// <summary>
	/// The ClassOne to ClassThree order matches character classes 1 to 3.
	/// </summary>
	ClassOne, // Character Card for Class 1
	ClassTwo, // Character Card for Class 2
	ClassThree, // Character Card for Class 3
	Action
}

public enum Occupant {
	None,
	Character,
	Wall,
	Player
}

public enum Role {
	Spectator,
	Player
}

public enum UpdateMethod {
	EDIT,
	GENERATE,
	DELETE,
	NEW
}

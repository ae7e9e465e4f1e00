using UnityEngine;

/// <summary>
/// Declares no members and holds no state.
/// </summary>
public class Enumerations {

}

/// <summary>
/// How SteeringSeek approaches its target: at full speed, or slowing to a stop.
/// </summary>
public enum SeekBehavior { SEEK, ARRIVE }

/// <summary>
/// Stored as 0 and 1 in the "Wolf Sex" preference.
/// </summary>
public enum Sex { Male, Female }

public enum CreatureType { Elk, Hare, Coyote, Wolf, Bear }

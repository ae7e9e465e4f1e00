/*
 * Keeps a saved game in public fields and nested classes that XmlSerializer writes and reads.
 * ReadSave deserializes a file and remembers its path, and NewSave starts an empty save for a path
 * with pcData left null. Persist overwrites the remembered path with the current fields.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// A saved game: the player's wolf, mate, stats and experience, the carcasses and the stranger
/// wolves, kept as XML in the file at its path.
/// </summary>
public class SaveGameFacade {
	public class Wolf {
		public Vector3 location;
		public Quaternion rotation;
		public Sex sex;
		public string name;
		public float health;
		public float energy;
		public Color color;
		public int peltIndex;
		public float speed;
		public float strength;
		public float stamina;
		public float size;
	}

	public class MateData {
		public Wolf wolf;
	}

	public class Carcass {
		public Vector3 location;
		public float foodValue;
	}

	public class StrangerStatistics {
		public string triggerName;
		public int npcsMet;
		public int dispersalThreshold;
	}

	public class StrangerWolf {
		public string packName;
		public string name;
		public bool isAlive;
	}

	public class WolfStats {
		public int elkHunts;
		public int cowElkKilled;
		public int bullElkKilled;
		public int coyotesKilled;
		public int haresKilled;
		public int carcassesFed;
		public int deaths;
		public int grizzliesChasedAway;
		public int strangerWolfSurvivals;
		public int dispersalMateEncounters;
		public float timeInGame;
	}

	public class PCData {
		public Wolf wolf;
		public float experience;
		public WolfStats stats;
		public MateData mate;
		/// <summary>
		/// An ArrayList has no element type, so this attribute tells the serializer to write and
		/// read the entries as StrangerStatistics. An entry of any other type makes Serialize
		/// throw.
		/// </summary>
		[XmlArrayItem(typeof(StrangerStatistics))]
		public ArrayList npcsMetData = new ArrayList();
	}

	[XmlArrayItem(typeof(Carcass))]
	public ArrayList carcasses = new ArrayList();
	[XmlArrayItem(typeof(StrangerWolf))]
	public ArrayList strangerWolves = new ArrayList();
	public PCData pcData;

	/// <summary>
	/// The path is private, so XmlSerializer neither writes nor reads it. ReadSave and NewSave set
	/// it after construction.
	/// </summary>
	string path;
	/// <summary>
	/// One serializer is shared by every save, because building an XmlSerializer for a type is
	/// costly.
	/// </summary>
	static XmlSerializer serializer = new XmlSerializer(typeof(SaveGameFacade));

	public static SaveGameFacade ReadSave(string path) {
		using (FileStream file = File.OpenRead(path)) {
			SaveGameFacade save = (SaveGameFacade)serializer.Deserialize(file);
			save.path = path;
			return save;
		}
	}

	public static SaveGameFacade NewSave(string path) {
		SaveGameFacade save = new SaveGameFacade();
		save.path = path;
		return save;
	}

	public void Persist() {
		// File.Create replaces the whole file, so every Persist writes a complete save rather than
		// appending.
		using (FileStream file = File.Create(path))
			serializer.Serialize(file, this);
	}
}

using UnityEngine;

/// <summary>
/// A stranger pack and its members.
/// </summary>
public class NPCPackDefinition:MonoBehaviour {
	public NPCWolfDefinition[] packMembers;

	public NPCWolfDefinition GetMemberByName(string memberName) {
		for (int i = 0; i < packMembers.Length; i++)
			if (packMembers[i] && packMembers[i].gameObject.name == memberName)
				return packMembers[i];
		return null;
	}
}

using UnityEngine;

/// <summary>
/// A creature's identity, health and energy (0 to 1). Each health change reaches the HUD; damage
/// that brings health to 0 broadcasts Death.
/// </summary>
public class Physiology:MonoBehaviour {
	public Sex sex;
	public CreatureType creatureType;
	public string creatureName;
	public string packName;
	public float maxHealth = 100;
	public float health = 100;
	public float energy = 1;
	public float experience;
	public float staminaEnergyModifier = 1; // 1 is no stamina bonus

	public float getHealthFraction() {
		return health / maxHealth;
	}

	public bool isFullHealth() {
		return health >= maxHealth;
	}

	public bool isLowHealth() {
		return getHealthFraction() < 0.5f;
	}

	public bool isVeryLowHealth() {
		return getHealthFraction() < 0.2f;
	}

	public void Recover(float amount) {
		bool wasFull = isFullHealth();
		health = Mathf.Min(health + amount, maxHealth);
		WolfMeters meters = HealthChanged();
		if (meters && wasFull && !meters.full)
			meters.StartCoroutine(meters.ShowFullMessage());
	}

	public void Damage(float amount) {
		if (health <= 0)
			return;
		health = Mathf.Max(health - amount, 0);
		HealthChanged();
		if (health <= 0)
			BroadcastMessage("Death", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// A mate joins the player's pack with the other sex.
	/// </summary>
	public void SetupMate(Physiology player, string name, float health, float energy) {
		creatureType = CreatureType.Wolf;
		sex = player.sex == Sex.Male ? Sex.Female : Sex.Male;
		packName = player.packName;
		creatureName = name;
		this.health = health;
		this.energy = energy;
		HealthChanged();
	}

	/// <summary>
	/// Tells the HUD; returns the meters when they show this creature (the player's wolf).
	/// </summary>
	WolfMeters HealthChanged() {
		SendMessage("SetHealthPercentage", getHealthFraction(), SendMessageOptions.DontRequireReceiver);
		WolfMeters meters = (WolfMeters)FindObjectOfType(typeof(WolfMeters));
		if (!meters || meters.phys != this)
			return null;
		meters.SetHealth(getHealthFraction());
		meters.SetEnergy(energy);
		return meters;
	}
}

// Stand-in for the engine's standard Water script: only the mode that the quality presets set.
using UnityEngine;

public class Water : MonoBehaviour
{
	public enum WaterMode { Simple, Reflective, Refractive }
	public WaterMode m_WaterMode;
}

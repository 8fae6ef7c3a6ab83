// Stand-in for the Pyro Particles asset's effect scripts the game's declarations name (declarations only).
using UnityEngine;

namespace DigitalRuby.PyroParticles {
	public class FireProjectileScript : MonoBehaviour {}
	public class MeteorSwarmScript : MonoBehaviour {}
}

using UnityEngine;

// ParticleScript2: sits on the scene object "Particle2" and makes the battle particles.
public class ParticleScript2 : MonoBehaviour {
	// Makes the particle "name" (a prefab under Resources, e.g. "efe/ef007") at x, y, z with scale
	// sx, sy, sz, turned rot_y degrees about y; x_vec is its x direction (1 or -1). An object
	// named par_name can be found again with GameObject.Find. tag and tag2 are the user's and the
	// target's positions, vol the sound level 0..1; mode is the 1-based target fighter (0 none),
	// and mo_flg false while the target is still waiting for its motion.
	public void make_particle2(string name, float x, float y, float z, float sx, float sy, float sz,
		float rot_y, float x_vec, Vector3 tag, Vector3 tag2, float vol, string par_name, int mode, bool mo_flg) {
		GameObject pre = Resources.Load<GameObject>(name);
		GameObject obj = pre != null ? Object.Instantiate(pre) : new GameObject(name);
		if (par_name != "") {
			obj.name = par_name;
		}
		obj.transform.position = new Vector3(x, y, z);
		obj.transform.rotation = Quaternion.Euler(0, rot_y, 0);
		obj.transform.localScale = new Vector3(sx * x_vec, sy, sz);
		// nothing plays here, so the effect ends as soon as it is made; its end gives back its
		// count in the game's req_efe_idx, as the game waits for (the farm's harvest)
		Glb.Wk.game_system.req_efe_idx--;
	}
}

/*
 * Decorates a map with trees. For biome 1 it gives every Tile the snow grass material and uses the
 * snow tree set. It then drops treeAmount random trees onto the Surface layer by raycasting down.
 * Each tree is registered with the Tile it lands on and parented to the map.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomTerrainGenerator : MonoBehaviour {
	
	public int treeAmount;

	public GameObject[] trees;
	public GameObject[] snowTrees;

	public Material snowGrass;

	public void createEnvironment(GameObject map, int biome){

		GameObject[] _trees = trees;
		if (biome == 1) {
			_trees = snowTrees;
			foreach (Tile tile in map.GetComponentsInChildren<Tile>()) {
				tile.GetComponent<Renderer> ().sharedMaterial = snowGrass;
			}
		}

		for (int j = 0; j < treeAmount; j++) {

			GameObject tree = Instantiate (_trees [Random.Range (0, _trees.Length)]);
			Vector3 position = Vector3.zero;
			// Up to 50 random drops inside the 20 by 20 square around the origin; a ray from
			// height 20 with length 30 reaches down to y = -10.
			int tries = 50;
			while (tries > 0) {
				tries--;
				RaycastHit hit;
				Vector3 start = new Vector3 (Random.Range (-10.0f, 10.0f), 20, Random.Range (-10.0f, 10.0f));
				if (Physics.Raycast (start, Vector3.down, out hit, 30)) {
					if (hit.transform.gameObject.layer == LayerMask.NameToLayer ("Surface")) {
						position = hit.point;
						if (hit.transform.gameObject.GetComponent<Tile> () != null) {
							hit.transform.gameObject.GetComponent<Tile> ().trees.Add (tree);
						}
						break;
					}
				}
			}
			// If every try misses the Surface layer, the tree stays at the origin and is not added
			// to any Tile.
			tree.transform.position = position;
			tree.transform.rotation = Quaternion.Euler (-90, Random.Range (0, 360.0f), 0);
			// Height is scaled by a random 0.9 to 1.25; width and depth keep their scale.
			tree.transform.localScale = new Vector3 (tree.transform.localScale.x, tree.transform.localScale.y * Random.Range (0.9f, 1.25f), tree.transform.localScale.z);

			tree.transform.SetParent (map.transform);
		}
	}
}

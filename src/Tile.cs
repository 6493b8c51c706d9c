/*
 * Map tile holding its tower and the trees placed on it; hideTrees deactivates each one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tile : MonoBehaviour {
	public Tower tower;

	private GameObject buildingPlan;

	public List<GameObject> trees;

	public void hideTrees(){
		for (int i = 0; i < trees.Count; i++) {
			trees [i].SetActive (false);
		}
	}
}

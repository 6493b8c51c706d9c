/*
 * Play panel for the main menu. The map buttons cycle through the map prefabs with wraparound and
 * show a scaled preview with MapRotator added. The play button writes the chosen map, biome,
 * difficulty multiplier and starting coins into the static BattleData, then loads the battle
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class PlayPanel : MonoBehaviour {
	[Header("Scene")]
	public UnityEngine.GameObject currentMap;

	[Header("Data")]
	public UnityEngine.GameObject[] mapPrefabs;

	/// <summary>
	/// Index into mapPrefabs of the map being previewed.
	/// </summary>
	private int index = 0;

	[Header("Scene")]
	public Button nextMapButton;
	public Button previousMapButton;
	public Dropdown biomeDropdown;

	public Dropdown difficultyDropdown;
	public Dropdown startCoinsDropdown;

	public Button playButton;

	void Start () {
		nextMapButton.onClick.AddListener (delegate {
			index++;
			// With 3 maps, index 2 steps to 3 and wraps back to 0.
			if(index > mapPrefabs.Length - 1){
				index = 0;
			}
			updateMap();
		});

		previousMapButton.onClick.AddListener (delegate {
			index--;
			if(index < 0){
				index = mapPrefabs.Length-1;
			}
			updateMap();
		});

		biomeDropdown.onValueChanged.AddListener (delegate(int a) {
			BattleData.biome = biomeDropdown.value;
			updateMap();
		});

		playButton.onClick.AddListener (delegate {
			BattleData.mapPrefab = mapPrefabs[index];
			BattleData.biome = biomeDropdown.value;

			// Entries 0–4 map to 0.5, 0.75, 1, 1.5 and 2; any other index falls back to 1.
			switch(difficultyDropdown.value){
			case 0:
				BattleData.difficulty = 0.5f;
				break;
			case 1:
				BattleData.difficulty = 0.75f;
				break;
			case 2:
				BattleData.difficulty = 1.0f;
				break;
			case 3:
				BattleData.difficulty = 1.5f;	
				break;
			case 4:
				BattleData.difficulty = 2.0f;
				break;
			default:
				BattleData.difficulty = 1.0f;
				break;
			}

			// Entries 0, 1 and 2 give 100, 200 and 500 coins; other indices also give 500.
			switch(startCoinsDropdown.value){
			case 0:
				BattleData.startCoins = 100;	
				break;
			case 1:
				BattleData.startCoins = 200;
				break;
			case 2:
				BattleData.startCoins = 500;
				break;
			default:
				BattleData.startCoins = 500;
				break;
			}

			SceneManager.LoadScene("TestingScene", LoadSceneMode.Single);
		});

		// Builds the first preview, for index 0.
		updateMap ();
	}

	void updateMap(){
		// Each refresh replaces the previous preview; the first call destroys whatever currentMap
		// referenced in the scene.
		Destroy (currentMap);
		currentMap = Instantiate (mapPrefabs [index], Vector3.zero, Quaternion.identity);
		currentMap.AddComponent<MapRotator>();
		currentMap.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
	}
}

/*
 * Scene-wide UI controller, reached through the static instance set in Awake. Start hides the
 * panels, wires the buttons and resets Coins.coins to BattleData.startCoins, and Update shows the
 * coins every frame. The next-round button locks itself and the building panel, starts the next
 * wave in Map and shows the round banner for 2.05 seconds. Map calls roundFinished to pay a bonus
 * and unlock them, and showHealth opens the end panel at zero health and loads MainMenu 3 seconds
 * later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class HUD : MonoBehaviour
{
    public static HUD instance;

    public GameObject endGamePanel;
    public Text healthText;
    public Button nextRoundButton;
    public Text nextRoundText;
    public Button buildingPanelButton;
    public GameObject buildingPanel;




    public GameObject messageSystemPanel;
    public Text messageSystemText;

    public Text coinsText;

    public UpgradePanel upgradePanel;

    public GameObject nextRoundPanel;
    public Text nextRoundPanelText;

    [Header("ParticleSystems")]
    public GameObject upgradeParticleSystem;

    //Back to Menu
    public GameObject backToMenuPanel;

    void Awake()
    {
        // Awake runs before any Start, so other scripts can use instance from their Start on. If
        // there are several HUDs, the last one woken holds it.
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        endGamePanel.SetActive(false);

        nextRoundButton.onClick.AddListener(()=> 
        {
            nextRoundText.text = "Round in progress";
            nextRoundButton.interactable = false;
            buildingPanel.SetActive(false);
            buildingPanelButton.interactable = false;

            // startNextWave raises currentWave first, so the banner text below already shows the
            // new round number.
            FindObjectOfType<Map>().startNextWave();

            nextRoundPanelText.text = "Round " + Map.instance.currentWave + " started";
            nextRoundPanel.SetActive(true);
            nextRoundPanelText.transform.parent.GetComponent<Animation>().Play();
            this.SuperInvoke(()=> 
            {
                nextRoundPanel.SetActive(false);
            }, 2.05f);


        });

        buildingPanelButton.onClick.AddListener(()=> 
        {
            // Toggles the panel from its current state in the hierarchy.
            buildingPanel.SetActive(!buildingPanel.activeInHierarchy);
        });

        buildingPanel.SetActive(false);

        upgradePanel.gameObject.SetActive(false);

        messageSystemPanel.SetActive(false);

        nextRoundPanel.SetActive(false);

        backToMenuPanel.SetActive(false);

        Coins.coins = BattleData.startCoins;

    }

    // Update is called once per frame
    void Update()
    {
        coinsText.text = Coins.coins.ToString();
    }

    public void showHealth(int health, int maxHealth)
    {
        healthText.text = health + "/" + maxHealth;

        if (health <= 0)
        {
            endGamePanel.SetActive(true);
            // Invoke by name also reaches private methods, and the three-second delay leaves the
            // end panel visible before the menu loads.
            Invoke("backToMenu", 3);
        }

    }

    private void backToMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public void roundFinished(int nextRound)
    {
        // The bonus is twice the round just finished: finishing round 3 adds 6 coins.
        Coins.coins += (nextRound*2);
        nextRoundText.text = "Next round";
        nextRoundButton.interactable = true;
        buildingPanelButton.interactable = true;
    }

    public void showUpgradePanel(Tower target)
    {
        upgradePanel.gameObject.SetActive(true);
        // The panel is activated before Init.
        upgradePanel.Init(target);
    }

    public void hideUpgradePanel()
    {
        upgradePanel.gameObject.SetActive(false);
    }

    public void showMessage(string message, float time)
    {
        messageSystemPanel.SetActive(true);
        messageSystemText.text = message;

        // Cancelling first gives a new message its full time. Otherwise an earlier pending hide
        // could close it early, such as a 5-second message followed 4 seconds later by a 3-second
        // one that would be hidden after 1 second.
        CancelInvoke("hideMessageSystem");
        Invoke("hideMessageSystem", time);

    }

    private void hideMessageSystem()
    {
        messageSystemPanel.SetActive(false);
    }
}

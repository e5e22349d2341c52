/*
 * Keeps the run's state and the balance values read from the downloaded XML, and announces state
 * changes to the GUI through static events. LoadBalance runs as a download callback: it fills
 * thresholds and save-me costs, pushes the save-me settings into GUIController's statics, then
 * raises OnDeserializationFinished. The start, pause, save-me, game-over and quit methods each set
 * gameState, adjust Time.timeScale where needed, and raise their event. The tube is found by name
 * on first use and cached.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// Holds the game state and the balance data, and tells the GUI when a run starts, pauses, crashes
/// and ends.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController instance;

    public GameState gameState = GameState.MainMenu;

    /// <summary>
    /// Speed thresholds as shown to the player, from the balance XML.
    /// </summary>
    public List<float> thresholds = new List<float>();

    /// <summary>
    /// Coins each save-me of a run costs, from the balance XML.
    /// </summary>
    public List<int> saveMeCosts = new List<int>();

    public delegate void GameStartedHandler(int speedIndex);
    public static event GameStartedHandler OnGameStarted;

    public delegate void GamePausedHandler(bool shown);
    public static event GamePausedHandler OnGamePaused;

    public delegate void SaveMeStartedHandler();
    public static event SaveMeStartedHandler OnSaveMeStarted;

    public delegate void GameOverHandler();
    public static event GameOverHandler OnGameOver;

    public delegate void GameExitedHandler();
    public static event GameExitedHandler OnGameExited;

    public delegate void DeserializationFinishedHandler();
    public static event DeserializationFinishedHandler OnDeserializationFinished;

    private TubeGenerator tube;

    /// <summary>
    /// Registers the balance loader; this component sits before GUIController on the GUI object, so
    /// the data is read before GUIController's own download callbacks run.
    /// </summary>
    void Awake()
    {
        instance = this;
        DownloadManager.AddDownloadCallback(LoadBalance);
    }

    private void LoadBalance()
    {
        XmlDocument doc = DownloadManager.GetXml("balance");
        // Without a balance document, the lists keep their previous contents and no event is
        // raised.
        if (doc == null)
            return;

        // Cleared before reading, so a second load replaces the values instead of appending to
        // them.
        thresholds.Clear();
        foreach (XmlNode node in doc.SelectNodes("/balance/thresholds/threshold"))
            thresholds.Add(float.Parse(node.InnerText, CultureInfo.InvariantCulture));

        saveMeCosts.Clear();
        foreach (XmlNode node in doc.SelectNodes("/balance/saveMeCosts/cost"))
            saveMeCosts.Add(int.Parse(node.InnerText, CultureInfo.InvariantCulture));

        XmlNode saveMe = doc.SelectSingleNode("/balance/saveMe");
        // Values are parsed with invariant culture. withAdAllowed accepts "true" or "false" in any
        // letter case.
        GUIController.saveMeTimeout = float.Parse(saveMe["timeout"].InnerText, CultureInfo.InvariantCulture);
        GUIController.maxSaveMeIndex = int.Parse(saveMe["maxSaveMeIndex"].InnerText, CultureInfo.InvariantCulture);
        GUIController.saveMeWithAdAllowed = bool.Parse(saveMe["withAdAllowed"].InnerText);
        GUIController.saveMeWithAdInterval = int.Parse(saveMe["withAdInterval"].InnerText, CultureInfo.InvariantCulture);

        if (OnDeserializationFinished != null)
            OnDeserializationFinished();
    }

    private TubeGenerator Tube()
    {
        if (tube == null)
            tube = GameObject.Find("Tube").GetComponent<TubeGenerator>();
        return tube;
    }

    public static bool IsGameRunning()
    {
        return instance != null && instance.gameState == GameState.InGame;
    }

    public void StartGame(int index)
    {
        gameState = GameState.InGame;
        Time.timeScale = 1f;
        // Precondition: index must be a valid position in thresholds, or the list indexer throws
        // ArgumentOutOfRangeException.
        Tube().displaySpeed = thresholds[index];
        if (OnGameStarted != null)
            OnGameStarted(index);
    }

    /// <summary>
    /// The tube in the menu follows the chosen threshold.
    /// </summary>
    public static void ChangeStartingSpeed(int index)
    {
        // A missing instance or an out-of-range index is ignored; with three thresholds, index 3
        // does nothing.
        if (instance == null || index < 0 || index >= instance.thresholds.Count)
            return;
        instance.Tube().SetMenuSpeed(instance.thresholds[index]);
    }

    public void OnHitObstacle()
    {
        // The time scale is left unchanged here, and ContinueAfterSaveMe later returns to InGame
        // without raising any event.
        gameState = GameState.SaveMe;
        if (OnSaveMeStarted != null)
            OnSaveMeStarted();
    }

    public void ContinueAfterSaveMe()
    {
        gameState = GameState.InGame;
    }

    public void EndGame()
    {
        gameState = GameState.MainMenu;
        if (OnGameOver != null)
            OnGameOver();
    }

    public void QuitGame()
    {
        // Unlike EndGame, quitting also restores time scale 1, which matters when quitting from a
        // pause.
        gameState = GameState.MainMenu;
        Time.timeScale = 1f;
        if (OnGameExited != null)
            OnGameExited();
    }

    public void PauseGame()
    {
        // Only a running game can pause. Scale 0 stops scaled time until TogglePause or QuitGame
        // sets it back to 1.
        if (gameState != GameState.InGame)
            return;
        gameState = GameState.Paused;
        Time.timeScale = 0f;
        if (OnGamePaused != null)
            OnGamePaused(true);
    }

    public void TogglePause()
    {
        // In MainMenu or SaveMe, a toggle does nothing.
        if (gameState == GameState.InGame)
        {
            PauseGame();
        }
        else if (gameState == GameState.Paused)
        {
            gameState = GameState.InGame;
            Time.timeScale = 1f;
            if (OnGamePaused != null)
                OnGamePaused(false);
        }
    }
}

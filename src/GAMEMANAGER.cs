/*
 * Acts as the shared game controller that other scripts reach through the static access field. It
 * holds the effect and enemy prefabs, the player reference, the UI panels and the music. It moves
 * between Menu, Playing, Paused, GameOver and Victory. Menu and Pause stop time by setting
 * timeScale to 0. StartGame is only accepted from Menu, and game over and time running out both
 * freeze every enemy with Stop.
 */
using UnityEngine;
using Rewired;

public class GAMEMANAGER : MonoBehaviour
{
    public static GAMEMANAGER access;
    public PlayerScript player;
    public GameObject enemyPrefab;
    public GameObject fxExplosion;
    public GameObject fxLanding;
    public GameObject fxPlayerDeath;
    public GameObject fxCarrotStun;
    public GameObject fxCarrotPickup;
    public GameObject fxShoot;
    public enum GameState { Menu, Paused, Playing, GameOver, Victory }
    public GameState state;
    Rewired.Player system;
    public AudioSource music;
    public AudioClip menuMusic, gameMusic, gameoverMusic;
    public GameObject UIGameOver;
    public GameObject UIMainMenu;
    public GameObject UIScore;
    public GameObject UIPlaying;
    Vector3 startPosition;
    void Awake()
    {
        // Only one instance is kept. A later duplicate destroys itself before it can replace
        // access.
        if (access != null && access != this)
        {
            Destroy(gameObject);
            return;
        }
        access = this;
        DontDestroyOnLoad(gameObject);
        startPosition = transform.position;
        player = FindObjectOfType<PlayerScript>();
        // The player starts dead, so input and movement do nothing until StartGame sets alive
        // again.
        player.alive = false;
        system = ReInput.players.GetPlayer(0);
    }

    void SetMusic(AudioClip clip)
    {
        music.Stop();
        music.clip = clip;
        music.Play();
    }

    /// <summary>
    /// Hides all four panels and then shows one. desiredMenu is expected to be one of them, or more
    /// than one panel could end up visible.
    /// </summary>
    void ShowMenu(GameObject desiredMenu)
    {
        UIGameOver.SetActive(false);
        UIMainMenu.SetActive(false);
        UIScore.SetActive(false);
        UIPlaying.SetActive(false);
        desiredMenu.SetActive(true);
    }

    void Start()
    {
        MainMenu();
    }

    public void StartGame()
    {
        if (state != GameState.Menu)
            return;
        SetMusic(gameMusic);
        Time.timeScale = 1;
        state = GameState.Playing;
        player.alive = true;
        CarrotScript.pickedUp = 0;
        ShowMenu(UIPlaying);
    }

    public void Restart()
    {
        MainMenu();
    }

    void Update()
    {
        // Update still runs while timeScale is 0, so the Pause button works in both directions. In
        // other states the button does nothing.
        if (system.GetButtonDown("Pause"))
        {
            if (state == GameState.Playing)
                Pause();
            else
            {
                if (state == GameState.Paused)
                {
                    Resume();
                }
            }
        }
    }

    void MainMenu()
    {
        // Time is frozen in the menu, and StartGame sets it back to 1.
        Time.timeScale = 0;
        state = GameState.Menu;
        ShowMenu(UIMainMenu);
        SetMusic(menuMusic);
        transform.position = startPosition;
    }

    void Pause()
    {
        state = GameState.Paused;
        Time.timeScale = 0;
    }

    void Resume()
    {
        state = GameState.Playing;
        Time.timeScale = 1;
    }

    /// <summary>
    /// timeScale is left at 1 here, so scene objects other than the frozen enemies keep updating
    /// during game over.
    /// </summary>
    public void GameOver()
    {
        EnemyMovement[] enemies = FindObjectsOfType<EnemyMovement>();
        for (int i = 0; i < enemies.Length; i++)
        {
            enemies[i].Stop();
        }
        state = GameState.GameOver;
        ShowMenu(UIGameOver);
        SetMusic(gameoverMusic);
    }

    public void TimesUp()
    {
        EnemyMovement[] enemies = FindObjectsOfType<EnemyMovement>();
        for (int i = 0; i < enemies.Length; i++)
        {
            enemies[i].Stop();
        }
        state = GameState.Victory;
        ShowMenu(UIScore);
    }
}

/*
 * Runs one level in a scene that hosts every level. Start reads the 1-based level number from
 * GameManager, places and wires up the bike or switches to crane controls, copies the level's
 * objective count and time limit, and shows the instruction panel with time paused. On timed
 * levels a once-per-second timer counts the limit down. Hurdlegetter lowers totalHurdle and calls
 * OnLevelCheck. OnLevelCheck plays a win or fail sound, and OnLevelStatus then shows the result
 * panel after two seconds, unlocks the next level and freezes time. Retry and Next reload this
 * same scene, and Start picks the level from GameManager again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour{

    /// <summary>
    /// Found by object name in Awake. It supplies the rider pelvis transforms for each vehicle and
    /// the spot objects for the crane levels, which SpawnPlayer uses.
    /// </summary>
    private SpotList spotlist;

    [Header("Main Player", order = 1)]
    public GameObject PlayerMain;

    [Header("Game Dialogues")]
    public Game_Dialogues Game_Elements;

    [Header("SFX Objects")]
    public SFX_Objects SFX_Elements;

    [Header("Game Levels")]
    public Level_Data[] Levels;

    // Local variables
    private int Current;
    private bool isTimerEnabled;
    [Range (1, 10), Header("Debug Values")]
    public int StartLevel = 1;
    /// <summary>
    /// Seconds remaining, copied from the level data in ActivateLevel and lowered by GameTimer. The
    /// original value in Levels stays the denominator for the time bar.
    /// </summary>
    public float LevelTime;
    /// <summary>
    /// Objectives still to do. Zero or less counts as complete in OnLevelCheck and stops the timer.
    /// ShowInstruction picks its text by this count.
    /// </summary>
    public int Objectives;
    public Image TimeFill2;
    /// <summary>
    /// Index 0 is used on levels 1–2, index 1 on levels 4–5 and index 2 on levels 7–8.
    /// </summary>
    public GameObject[] Vehicles;
    /// <summary>
    /// Hits allowed before failing. Hurdlegetter lowers it and Start resets it to 3.
    /// </summary>
    public int totalHurdle = 3;
    public Text instructionsText,ObjectiveInfoText;
    /// <summary>
    /// Swapped on crane levels 3, 6, 9 and 10: truck controls are enabled and bike controls
    /// disabled.
    /// </summary>
    public GameObject[] TruckAnimControls,BikeControls;
    private AudioSource[] allAudioSource;
    // Use this for initialization
    void Awake() {
        spotlist = GameObject.Find("SpotListController").GetComponent<SpotList>();
    }
    
    
    void Start () {
        totalHurdle = 3;
        GameManager.Instance.GameStatus = null;
        // Level numbers are 1-based, so Levels is indexed with Current - 1; level 1 reads
        // Levels[0].
        Current = GameManager.Instance.CurrentLevel ;

        if (Levels[Current - 1].isTimeBased)
        {
            isTimerEnabled = true;
            Game_Elements.Timer.SetActive (true);
        }
        else
        {
            isTimerEnabled = false;
            Game_Elements.Timer.SetActive (false);
        }
        // ActivateLevel must run before ShowInstruction, which branches on the Objectives count
        // that ActivateLevel copies from the level data.
        SpawnPlayer ();
        ActivateLevel ();
        ShowInstruction ();
        // GameTimer repeats every second from here until CancelInvoke in OnLevelStatus stops it.
        if (isTimerEnabled) InvokeRepeating ("GameTimer", 0.0f, 1.0f);
        ConsoliAds.Instance.HideBanner();
        ConsoliAds.Instance.LogScreen("Current Level" + Current);
    }

    // Update is called once per frame
    void Update () {
        if (Application.platform == RuntimePlatform.Android) {
            // GetKey is true on every frame the key is held, so the exit panel is set active again
            // on each of those frames.
            if (Input.GetKey(KeyCode.Escape))
            {
                  Game_Elements.GameExit.SetActive(true);
            }
        }
    }


    
    /// <summary>
    /// Sets the objective hint and prepares the player. Driving levels move the level's vehicle to
    /// its spawn point and point the minimap and bike camera at it, giving the camera that
    /// vehicle's rider pelvis. Crane levels activate the first spot of that level, hide the bike
    /// camera and swap bike controls for truck controls. A level number outside 1–10 changes
    /// nothing.
    /// </summary>
    void SpawnPlayer()
    {
        if(GameManager.Instance.CurrentLevel == 1 || GameManager.Instance.CurrentLevel == 2 || GameManager.Instance.CurrentLevel == 4 || GameManager.Instance.CurrentLevel == 5 || GameManager.Instance.CurrentLevel == 7)
        {
            ObjectiveInfoText.text = "Drive the bike to the parking spot";
        }
        else if(GameManager.Instance.CurrentLevel == 3 || GameManager.Instance.CurrentLevel == 9)
        {
            ObjectiveInfoText.text = "Operate the crane bringing the desired bike on the ground";
        }
        else if(GameManager.Instance.CurrentLevel == 6 || GameManager.Instance.CurrentLevel == 10)
        {
            ObjectiveInfoText.text = "Operate the crane bringing the highlighted bike on the ground";
        }
        else if(GameManager.Instance.CurrentLevel == 8)
        {
            ObjectiveInfoText.text = "Drive the bike to the parking spot";
        }
        
        if(GameManager.Instance.CurrentLevel == 1 || GameManager.Instance.CurrentLevel == 2){
        Vehicles[0].transform.position = Levels [Current - 1].SpawnPoint.position;
        Vehicles[0].transform.rotation = Levels [Current - 1].SpawnPoint.rotation;
        Vehicles[0].SetActive (true);
        GameObject.FindObjectOfType<bl_MiniMap>().m_Target = Vehicles[0];
        BikeCamera cameraComponent  =  GameObject.Find("Main Camera Bike").GetComponent<BikeCamera> ();

        cameraComponent.target = Vehicles[0].transform;
        
            cameraComponent.BikerMan = spotlist.pelvis[0].transform;
}
 else if(GameManager.Instance.CurrentLevel == 3){
            spotlist.level3spots[0].SetActive(true);
            spotlist.BikeCamera.SetActive(false);
            for(int i=0;  i< TruckAnimControls.Length     ;  i++ )
            {
                TruckAnimControls[i].SetActive(true);
            }
            
            for(int i=0;  i< BikeControls.Length     ;  i++ )
            {
                BikeControls[i].SetActive(false);
            }
        }
        else if(GameManager.Instance.CurrentLevel == 4 || GameManager.Instance.CurrentLevel == 5){

           
            Vehicles[1].transform.position = Levels [Current - 1].SpawnPoint.position;
            Vehicles[1].transform.rotation = Levels [Current - 1].SpawnPoint.rotation;
            Vehicles[1].SetActive (true);
            GameObject.FindObjectOfType<bl_MiniMap>().m_Target = Vehicles[1];
            BikeCamera cameraComponent  =  GameObject.Find("Main Camera Bike").GetComponent<BikeCamera> ();
        
            cameraComponent.target = Vehicles[1].transform;
            cameraComponent.BikerMan = spotlist.pelvis[1].transform;
       

            
        }
        else if(GameManager.Instance.CurrentLevel == 6){
            spotlist.level6spots[0].SetActive(true);
             spotlist.BikeCamera.SetActive(false);
            for(int i=0;  i< TruckAnimControls.Length     ;  i++ )
            {
                TruckAnimControls[i].SetActive(true);
            }
            
            for(int i=0;  i< BikeControls.Length     ;  i++ )
            {
                BikeControls[i].SetActive(false);
            }
        }
        else if (GameManager.Instance.CurrentLevel == 7 || GameManager.Instance.CurrentLevel == 8)
        {
          
            
            Vehicles[2].transform.position = Levels [Current - 1].SpawnPoint.position;
            Vehicles[2].transform.rotation = Levels [Current - 1].SpawnPoint.rotation;
            Vehicles[2].SetActive (true);
            GameObject.FindObjectOfType<bl_MiniMap>().m_Target = Vehicles[2];
            BikeCamera cameraComponent  =  GameObject.Find("Main Camera Bike").GetComponent<BikeCamera> ();
        
            cameraComponent.target = Vehicles[2].transform;
            cameraComponent.BikerMan = spotlist.pelvis[2].transform;
        

        }
        else if (GameManager.Instance.CurrentLevel == 9)
        {
            spotlist.level9spots[0].SetActive(true);
             spotlist.BikeCamera.SetActive(false);
            for(int i=0;  i< TruckAnimControls.Length     ;  i++ )
            {
                TruckAnimControls[i].SetActive(true);
            }
            
            for(int i=0;  i< BikeControls.Length     ;  i++ )
            {
                BikeControls[i].SetActive(false);
            }

        }
        else if (GameManager.Instance.CurrentLevel == 10)
        {
            spotlist.level10spots[0].SetActive(true);
             spotlist.BikeCamera.SetActive(false);
             for(int i=0;  i< TruckAnimControls.Length     ;  i++ )
            {
                TruckAnimControls[i].SetActive(true);
            }
            
            for(int i=0;  i< BikeControls.Length     ;  i++ )
            {
                BikeControls[i].SetActive(false);
            }
            
        }
    }

    /// <summary>
    /// Enables the level's scene object and copies its objective count and time limit into the
    /// fields that gameplay reads and lowers.
    /// </summary>
    void ActivateLevel()
    {
        Levels [Current - 1].LevelObject.SetActive (true);
        Objectives = Levels [Current - 1].Objective;
        LevelTime = Levels [Current - 1].LevelTime;
    }

    /// <summary>
    /// The text shown depends on the current Objectives. On level 8, for example, 3 gives the crane
    /// step, 2 the parking step and 1 the adjusting step. A count that matches no branch leaves
    /// both texts unchanged. Time and audio stay paused until HideInstruction.
    /// </summary>
    public void ShowInstruction()
    {
        AudioListener.pause = true;
        Game_Elements.InstructionText.text = Levels [Current - 1].Instruction;
        if(GameManager.Instance.CurrentLevel == 1 || GameManager.Instance.CurrentLevel == 2 || GameManager.Instance.CurrentLevel == 4 || GameManager.Instance.CurrentLevel == 5 || GameManager.Instance.CurrentLevel == 7)
        {
             if (Objectives == 2)
                          {
                              instructionsText.text = "<size=46>Now operate the crane bringing the highlighted spot on the ground</size>";
                              ObjectiveInfoText.text = "Now operate the crane bringing the highlighted spot on the ground";
                          }
                      if (Objectives == 1)
                      {
                          instructionsText.text = "<size=46>Park the bike in the crane</size>";
                                ObjectiveInfoText.text = "Park the bike in the crane";
                      }
        }
        else if(GameManager.Instance.CurrentLevel == 3 || GameManager.Instance.CurrentLevel == 9)
        {
            if (Objectives == 1)
            {
                instructionsText.text = "<size=46>Now take the bike to parking spot</size>";
                      ObjectiveInfoText.text = "Now take the bike to parking spot";
            }
        }
        else if(GameManager.Instance.CurrentLevel == 6 || GameManager.Instance.CurrentLevel == 10)
        {
             if (Objectives == 3)
               {
               instructionsText.text = "<size=46>Now take the bike to parking spot</size>";
                     ObjectiveInfoText.text = "Now take the bike to parking spot";
               }
                   if (Objectives == 2)
                      {
                          instructionsText.text = "<size=46>Operate the crane bringing the highlighted bike on the ground</size>";
                              ObjectiveInfoText.text = "Operate the crane bringing the highlighted bike on the ground";
                      }
                      if (Objectives == 1)
                      {
                          instructionsText.text = "<size=46>Now take the bike to parking spot</size>";
                                ObjectiveInfoText.text = "Now take the bike to parking spot";
                      }
        }
        else if(GameManager.Instance.CurrentLevel == 8)
        {   
             if (Objectives == 3)
                          {
                              instructionsText.text = "<size=46>Now operate the crane bringing the highlighted spot on the ground</size>";
                              ObjectiveInfoText.text = "Now operate the crane bringing the highlighted spot on the ground";
                          }
                         if (Objectives == 2)
                      {
                          instructionsText.text = "<size=46>Park the bike in the crane</size>";
                                ObjectiveInfoText.text = "Park the bike in the crane";
                      }
                      if (Objectives == 1)
                      {
                          instructionsText.text = "<size=46>Now operate the crane adjusting bike to highlighted spot</size>";
                                ObjectiveInfoText.text = "Now operate the crane adjusting bike to highlighted spot";
                      }
        }
        
        Game_Elements.Instruction_Panel.SetActive (true);
        Time.timeScale = 0;
    }

    /// <summary>
    /// Undoes the time and audio pause that ShowInstruction applies.
    /// </summary>
    public void HideInstruction()
    {
        AudioListener.pause = false;
        Time.timeScale = 1;
        Game_Elements.Instruction_Panel.SetActive (false);  
    }

    void GameTimer()
    {
        // Counting stops once the level is lost or no objectives remain, so the displayed time
        // freezes.
        if (LevelTime >= 0f && GameManager.Instance.GameStatus != "Loose" && Objectives > 0) {
            LevelTime -= 1f;
                                
        }

        // The bar shows the fraction left; for example, 30 of 120 seconds gives 0.25.
        TimeFill2.fillAmount = LevelTime / Levels [Current - 1].LevelTime;
        // The cast happens before the division, so 75.0 seconds gives 1 minute and 15 seconds,
        // shown as 01:15.
        int minutes = (int)LevelTime / 60;
        int seconds = (int)LevelTime % 60;
        Game_Elements.Timer_txt.text = string.Format ("{0:00}:{1:00}", minutes, seconds);

        // Traced from 1 second: the decrement above makes it 0, the first branch fails, and the
        // second marks the level lost and settles it. On the next tick the Loose status blocks any
        // further decrement, so this branch fires once.
        if (LevelTime <= 15f && LevelTime > 0) {
            SFX_Elements.CoundDownSFX.SetActive (true);
        } else if (LevelTime == 0 && GameManager.Instance.GameStatus != "Loose" && Objectives > 0) {
            GameManager.Instance.GameStatus = "Loose";
            SFX_Elements.CoundDownSFX.SetActive (false);
            OnLevelCheck ();
        }
    }

    /// <summary>
    /// Does nothing while objectives remain and the level isn't lost, so callers can invoke it
    /// after any change. The sound is chosen by Objectives first, while OnLevelStatus later chooses
    /// the panel by GameStatus.
    /// </summary>
    public void OnLevelCheck()
    {



        if(Objectives <= 0) 
        {
            SFX_Elements.Background_SFX.SetActive(false);
            // Must run before PlayOneShot, because it disables every audio source except
            // FXAudioSource, which has to stay enabled to play the result clip.
            StopAllSounds();
            SFX_Elements.FXAudioSource.PlayOneShot (SFX_Elements.LevelCompleteSFX);
            StartCoroutine (OnLevelStatus ());
            

        }

        else if(GameManager.Instance.GameStatus == "Loose")
        {
            SFX_Elements.Background_SFX.SetActive(false);
            StopAllSounds();
            SFX_Elements.FXAudioSource.PlayOneShot (SFX_Elements.LevelFailedSFX);
            StartCoroutine (OnLevelStatus ());
            
        }

    }

    IEnumerator OnLevelStatus()
    {
        // WaitForSeconds counts scaled time, so this delay only elapses while timeScale is above
        // zero.
        yield return new WaitForSeconds (2f);
        // Stops the repeating GameTimer so the clock no longer ticks behind the result panel.
        CancelInvoke ();
        SFX_Elements.CoundDownSFX.SetActive (false);
        if (GameManager.Instance.GameStatus == "Loose")
        {
            Game_Elements.LevelFailed.SetActive(true);
            ShowAds(3);
        }

        else
        {
            UpdateLevel();
            // Beating the last level shows the final-complete panel instead.
            if (Current == Levels.Length)
            {
                Game_Elements.FinalComplete.SetActive(true);
            }
            else
            {
                Game_Elements.LevelComplete.SetActive(true);
            }
            ShowAds(4);
        }
        Time.timeScale = 0;
    }

    /// <summary>
    /// Unlocks the next level only when the player has just beaten their highest unlocked level and
    /// it isn't the last one. With Preferences.Level 4 and Current 4 of 10 levels, it becomes 5.
    /// Replaying level 2 leaves it at 4.
    /// </summary>
    void UpdateLevel()
    {
        if (Current == Preferences.Instance.Level && Current < Levels.Length)
        {
            Preferences.Instance.Level++;
        }
    }

    /// <summary>
    /// Interstitials show only while RemoveAds is 0. The sequence number goes to ConsoliAds
    /// unchanged; this class uses 2 for pause, 3 for fail and 4 for complete.
    /// </summary>
    void ShowAds(int sequence)
    {
        if (Preferences.Instance.RemoveAds == 0)
        {
            ConsoliAds.Instance.ShowInterstitial(sequence);
        }
    }

    public void PauseGame()
    {
        ShowAds (2);
        Time.timeScale = 0f;
        AudioListener.pause = true;
    }

    public void ResumeGame()
    {
        Time.timeScale = 1f;
        AudioListener.pause = false;

    }

    /// <summary>
    /// Reloads the active scene; Start then rebuilds the level from GameManager.CurrentLevel.
    /// </summary>
    public void RetryLevel()
    {
        Game_Elements.LoadingScreen.SetActive (true);
        Application.LoadLevel (Application.loadedLevel);
    }

    /// <summary>
    /// All levels share this scene, so advancing means bumping CurrentLevel and reloading. On the
    /// last level the call does nothing.
    /// </summary>
    public void NextLevel()
    {
        if (Current != Levels.Length)
        {
            GameManager.Instance.CurrentLevel += 1;
            Game_Elements.LoadingScreen.SetActive (true);
            Application.LoadLevel (Application.loadedLevel);
        }
    }

    public void MainMenu()
    {
        Game_Elements.LoadingScreen.SetActive (true);
        // Loads the scene at build index 1.
        Application.LoadLevel (1);
    }
    
    /// <summary>
    /// Disables, rather than stops, every AudioSource in the scene and keeps them in
    /// allAudioSource. It then re-enables FXAudioSource so the result sounds can still play.
    /// </summary>
    private void StopAllSounds()
     {
         // find all audio sources on this scene
         allAudioSource = FindObjectsOfType<AudioSource>();
 
         // stop all of them
         foreach (AudioSource audioSource in allAudioSource) {
             audioSource.enabled = false;
         }
 
         // enable the one that you need
         SFX_Elements.FXAudioSource.enabled = true;
     }

}

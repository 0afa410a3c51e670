/*
 * Serializable field groups given to LevelManager: dialog panels and texts, sound objects and
 * clips, and per level a Level_Data with its time-based flag, spawn point, level object, objective
 * count, time limit and instruction.
 */
using UnityEngine;
using UnityEngine.UI;

// The inspector groups of LevelManager.

[System.Serializable]
public class Game_Dialogues
{
    public GameObject Timer;
    public Text Timer_txt, InstructionText;
    public GameObject Instruction_Panel, LevelFailed, LevelComplete, FinalComplete, LoadingScreen, GameExit;
}

[System.Serializable]
public class SFX_Objects
{
    public GameObject Background_SFX, CoundDownSFX;
    public AudioSource FXAudioSource;
    public AudioClip LevelCompleteSFX, LevelFailedSFX;
}

[System.Serializable]
public class Level_Data
{
    public bool isTimeBased;
    public Transform SpawnPoint;
    public GameObject LevelObject;
    public int Objective;
    public float LevelTime;
    public string Instruction;
}

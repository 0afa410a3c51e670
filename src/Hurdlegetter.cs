/*
 * Counts hits from objects tagged envHurdle or TrafficCar against the totalHurdle budget kept on
 * LevelManager, and after each hit updates a health bar and shows a two-second warning dialog.
 * When the budget runs out while objectives remain, it marks the game as lost, freezes the bike's
 * rigidbody in place and asks LevelManager to settle the level.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class Hurdlegetter : MonoBehaviour
{
    private LevelManager levelmanager;
    private SpotList spotlist;
    public Text hurdletext;
    public GameObject hurdleDialog;
    public Image HealthFill;
    // Use this for initialization
    void Awake()
    {
        levelmanager = GameObject.Find("GameController").GetComponent<LevelManager>();
    }

    void OnTriggerEnter(Collider col)
    {

        Debug.Log("On col Enter of Hurdle Getter-------------------------- = " +col.tag+" "+levelmanager.totalHurdle);

        if (col.tag == "envHurdle" || col.tag== "TrafficCar")
        {
            // LevelManager.Start resets the budget to 3, so hits leave 2, then 1, then 0. Further
            // hits push it below zero. Those hits skip the dialog but run the end check again.
            levelmanager.totalHurdle--;

            if (levelmanager.totalHurdle >= 0)
            {
                StartCoroutine(showtext());
            }
            if (levelmanager.totalHurdle <= 0)
            {    
                if (levelmanager.Objectives > 0)
                {
                    GameManager.Instance.GameStatus = "Loose";
                    Rigidbody bikeBody = GameObject.FindGameObjectWithTag("bike").GetComponent<Rigidbody>();
                    bikeBody.velocity = Vector3.zero;
                    bikeBody.angularVelocity = Vector3.zero;
                    bikeBody.Sleep();
                    bikeBody.isKinematic = true;

                }
                levelmanager.OnLevelCheck();
            }
        }

    }
    /// <summary>
    /// The code before the first yield runs inside StartCoroutine, so it reads the count that was
    /// just decremented. At 0 it only empties the bar and ends without waiting.
    /// </summary>
    IEnumerator showtext()
    {

        if (levelmanager.totalHurdle == 2)
        {
            HealthFill.fillAmount = 0.7f;
            hurdleDialog.SetActive(true);
            hurdletext.text  = "Avoid Hurdles. 2 chances left";
            yield return new WaitForSeconds(2);
            hurdleDialog.SetActive(false);

        }
        else if (levelmanager.totalHurdle == 1)
        {
            HealthFill.fillAmount = 0.3f;
            hurdleDialog.SetActive(true);
            hurdletext.text  = "Avoid Hurdles. 1 chance left";
            yield return new WaitForSeconds(2);
            hurdleDialog.SetActive(false);
        }
        else if(levelmanager.totalHurdle == 0)
        {
            HealthFill.fillAmount = 0f;
        }

       
      
        
    }   

}

/*
 * Keeps the player's lives count in playerData.energySystem and refills one life per fillRateMin
 * minutes of wall-clock time, measured from lastGrantTime. energyCheck grants whatever elapsed
 * time has earned and reports whether more lives are still due. A coroutine repeats that check
 * each second while lives are pending and raises a time event so countdowns can refresh.
 * decreaseLives and increaseLives change the count, start or stop that coroutine, save data and
 * raise a count event. The energyLoopIsWorking flag is shared by all of them and is what ends the
 * loop.
 */
using UnityEngine;
using System.Collections;

public class EnergySystemUtilsScript : Singleton<EnergySystemUtilsScript>
{
    /// <summary>
    /// The loop sets this true on entry. It is cleared when energyCheck returns false or when
    /// increaseLives reaches max, and either way the loop's while condition then ends it.
    /// </summary>
    private bool energyLoopIsWorking = false;
    /// <summary>
    /// Handle kept so increaseLives can stop the running loop.
    /// </summary>
    private Coroutine energyLoop;

    protected EnergySystemUtilsScript() { }

    /// <summary>
    /// Unity calls this with false when the app resumes; energyCheck then credits lives earned
    /// while the app was away before the loop is restarted.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
        }
        else
        {
            // energyCheck only runs when the system is enabled, and it saves any granted lives
            // even if the loop is already running.
            if(Singleton<GameManager>.Instance.playerData.energySystem.enabled && energyCheck() && !energyLoopIsWorking)
            {
                energyLoop = StartCoroutine(energySystemMainLoop());
            }

			//do a force update of the timer now, and we don't want to wait 
			Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__ENERGY_SYSTEM__COUNT_CHANGE, null);
        }
    }

    public void Initialize()
    {
        // Unlike the resume path, this doesn't check energyLoopIsWorking, so it starts a loop
        // whether or not one is already running.
        if(Singleton<GameManager>.Instance.playerData.energySystem.enabled && energyCheck())
        {
            energyLoop = StartCoroutine(energySystemMainLoop());
        }

        //do a force update of the timer now, and we don't want to wait 
        Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__ENERGY_SYSTEM__COUNT_CHANGE, null);
    }

    /// <summary>
    /// Clamps at zero instead of letting the unsigned count wrap: a count of 2 minus 3 gives 0, not
    /// a huge number.
    /// </summary>
    public void decreaseLives(uint numOfLives)
    {
        Debug.Log("*** decreaseLives ( " + numOfLives + ")");
        if (Singleton<GameManager>.Instance.playerData.energySystem.enabled)
        {
            if (Singleton<GameManager>.Instance.playerData.energySystem.currentCount >= numOfLives)
            {
                Singleton<GameManager>.Instance.playerData.energySystem.currentCount -= numOfLives;
            }
            else
            {
                Singleton<GameManager>.Instance.playerData.energySystem.currentCount = 0;
            }

            Debug.Log("*** decreaseLives new lives: " + Singleton<GameManager>.Instance.playerData.energySystem.currentCount);

            // The grant timer restarts from now only when no loop is running; if one already is,
            // the countdown in progress keeps its elapsed time.
            if (Singleton<GameManager>.Instance.playerData.energySystem.currentCount < Singleton<GameManager>.Instance.playerData.energySystem.maxCount && !energyLoopIsWorking)
            {
                //set that starting time for granting energy 
                Singleton<GameManager>.Instance.playerData.energySystem.lastGrantTime = System.DateTime.Now.ToBinary();
                energyLoop = StartCoroutine(energySystemMainLoop());
            }

            Singleton<GameManager>.Instance.SaveData();
            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__ENERGY_SYSTEM__COUNT_CHANGE, null);
        }
    }

    public void increaseLives(uint numOfLives)
    {
        if (Singleton<GameManager>.Instance.playerData.energySystem.enabled)
        {
            // The sum isn't capped here, so a reward can leave the count above maxCount.
            Singleton<GameManager>.Instance.playerData.energySystem.currentCount += numOfLives;

            // At or above max there is nothing to refill, so the loop is stopped both by clearing
            // the flag and by StopCoroutine.
            if (Singleton<GameManager>.Instance.playerData.energySystem.currentCount >= Singleton<GameManager>.Instance.playerData.energySystem.maxCount)
            {
                energyLoopIsWorking = false;
                if (energyLoop != null)
                {
                    StopCoroutine(energyLoop);
                }
            }

            Singleton<GameManager>.Instance.SaveData();

            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__ENERGY_SYSTEM__COUNT_CHANGE, null);
        }
    }

    /// <summary>
    /// Each pass first grants earned lives and then raises the time event. The one-second wait is
    /// skipped once the flag clears, so the coroutine ends right after its final event.
    /// </summary>
    public IEnumerator energySystemMainLoop()
    {
        energyLoopIsWorking = true;
        while (Singleton<GameManager>.Instance.playerData.energySystem.enabled && energyLoopIsWorking)
        {
            if (!energyCheck())
            {
                energyLoopIsWorking = false;
            }

            Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__ENERGY_SYSTEM__TIME_CHANGE, null);
            if (energyLoopIsWorking)
            {
                //wait ot the next timing interval
                yield return new WaitForSeconds(1f);
            }
        }
    }

    /// <summary>
    /// Seconds left until the next life: with fillRateMin 5 and 130 s since lastGrantTime, this is
    /// 300 - 130 = 170. The result goes negative when a grant is overdue and energyCheck hasn't run
    /// yet.
    /// </summary>
    public static double getNumOfSecondsToNextGrant()
    {
        System.DateTime lastGrant = System.DateTime.FromBinary(Singleton<GameManager>.Instance.playerData.energySystem.lastGrantTime);
        System.DateTime now = System.DateTime.Now;
        System.TimeSpan diff = now.Subtract(lastGrant);

        return (Singleton<GameManager>.Instance.playerData.energySystem.fillRateMin * 60) - diff.TotalSeconds;
    }

    /// <summary>
    /// Returns true while lives are still below max after crediting, and false when full. It writes
    /// currentCount and lastGrantTime, and saves, only when at least one life was granted.
    /// </summary>
    private bool energyCheck()
    {
        bool livesPending = false;

        if (Singleton<GameManager>.Instance.playerData.energySystem.currentCount < Singleton<GameManager>.Instance.playerData.energySystem.maxCount)
        {
            //some time has passed since last grant
            System.DateTime lastGrant = System.DateTime.FromBinary(Singleton<GameManager>.Instance.playerData.energySystem.lastGrantTime);
            System.DateTime now = System.DateTime.Now;
            System.TimeSpan diff = now.Subtract(lastGrant);

            //there is onew or more lives to grant 
            uint livesToGrant = (uint)(diff.TotalMinutes / Singleton<GameManager>.Instance.playerData.energySystem.fillRateMin);
            if (livesToGrant > 0)
            {
                Singleton<GameManager>.Instance.playerData.energySystem.currentCount += livesToGrant;
                if (Singleton<GameManager>.Instance.playerData.energySystem.currentCount >= Singleton<GameManager>.Instance.playerData.energySystem.maxCount)
                {
                    // Once full, lastGrantTime is left unchanged; decreaseLives resets it when the
                    // count next drops below max.
                    Singleton<GameManager>.Instance.playerData.energySystem.currentCount = Singleton<GameManager>.Instance.playerData.energySystem.maxCount;
                    Debug.Log("*** energyCheck, enegy is now full!");

                    livesPending = false;
                }
                else
                {
                    double totalSeconds = diff.TotalSeconds;
                    // Carries the unused part of the current interval forward: 750 s elapsed at a
                    // 300 s rate leaves 150 s, so lastGrantTime becomes now minus 150 s and the
                    // next life arrives 150 s later.
                    double remainder = totalSeconds % (Singleton<GameManager>.Instance.playerData.energySystem.fillRateMin * 60);
                    System.DateTime newGrantTime = now.AddSeconds(-remainder);
                    Singleton<GameManager>.Instance.playerData.energySystem.lastGrantTime = newGrantTime.ToBinary();

                    if (Singleton<GameManager>.Instance.playerData.energySystem.currentCount < Singleton<GameManager>.Instance.playerData.energySystem.maxCount)
                    {
                        livesPending = true;
                    }
                }

                Singleton<GameManager>.Instance.SaveData();
            }
            else
            {
                // No whole interval has passed yet, so a life is still pending and nothing is
                // changed or saved.
                livesPending = true;
            }
        }
        else
        {
            Debug.Log("*** energyCheck , already have full energy");
        }

        return livesPending;
    }
}

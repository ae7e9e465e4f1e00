/*
 * Stopwatch based on Time.time. While running, elapsed time is Time.time minus start; while paused
 * it is frozen in paused_at. A new Timer starts running from zero. It is not a MonoBehaviour, so
 * Start here is an ordinary method.
 */
using UnityEngine;

[System.Serializable]
public class Timer {
  float start;
  bool paused;
  float paused_at;
  
  public Timer () {
    start = 0.0f;
    paused = true;
    paused_at = 0.0f;
    // paused is true at this point, so Reset stores 0 in paused_at and then Start unpauses from
    // it.
    Reset ();
  }
  
  // time since timer was reset
  public float ReadTime () {
    if (paused) {
        return paused_at;
    }else {
        return Time.time - start;
    }
  }
  
  // resets timer at a given time. Can also be paused
  public void SetTime (float i_Time) {
    if (paused) {
        paused_at = i_Time;
    } else {
        // Moves the start back so the timer reads i_Time now: at Time.time 50, SetTime(5) gives
        // start 45.
        start = Time.time - i_Time;
    }
  }
  
  // pauses the timer
  public void Pause () {
    if (paused){
        return;
    } else {
        paused_at = ReadTime();
        paused = true;
    }
  }
  
  // starts/unpauses the timer
  public void Start () {
    if (!paused) {
        return;
    } else {
        paused = false;
        // Resumes from the frozen value: a timer paused at 12 and resumed at Time.time 40 gets
        // start 28 and reads 12.
        SetTime (paused_at);
    }
  }
  
  // starts/unpauses timer from 0
  public void Reset () {
    SetTime (0.0f);
    Start ();
  }
}

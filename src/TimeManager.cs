/*
 * A Base component whose Unity Start and Update callbacks are empty.
 */
using UnityEngine;

public class TimeManager : Base {
    void Start() {
        
    }

    void Update()
    {
        
    }
}

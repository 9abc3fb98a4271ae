using UnityEngine;

/** Current state of a path.
 * Calculation of a path goes through these steps.\n
 * \li Created.
 * \li PathQueue
 * \li Processing starts
 * \li ReturnQueue
 * \li Returned
 */
public enum PathState {
//Paths start as created
	Created = 0,
	
//When put on the queue, it is PathQueue
	PathQueue = 1,

//When started processing node iteration
	Processing = 2,

//When put on the return queue
	ReturnQueue = 3,

//When processed and returned
	Returned = 4
}

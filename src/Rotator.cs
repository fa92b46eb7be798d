/*
 * Spins its transform each frame about the axis vector, at speed per second, in the chosen Space.
 * It can optionally begin from a random starting turn.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {
    [SerializeField]
    private float speed;

    [SerializeField]
    private Vector3 vector;

    [SerializeField]
    private bool randomOffset;

    [SerializeField]
    private Space space;

    private Transform myTrans;
    private Vector3 newEulerAngle;

	// Use this for initialization
	void Start () {
        myTrans = transform;

        if (randomOffset)
        {
            // The integer Random.Range gives 0 to 359, which scales the axis vector into a one-off
            // turn in local space.
            myTrans.Rotate(vector * Random.Range(0, 360));
        }
	}
	
	// Update is called once per frame

    void Update()
    {
        myTrans.Rotate(vector * speed * Time.deltaTime, space);
    }
}

using UnityEngine;
using UnityEngine.AI;

public class MotionAnimationBlend : MonoBehaviour
{
    AnimationDriver driver;
    NavMeshAgent agent;
    // character movement should enter in the speed variable
    float prevSpeed = 0;
    public float SpeedTolerance = 0.01f;

    float Speed = 0;
    public void SetSpeed(float speed)
    {
        Speed = speed;
    }

    /*ANIMATION LIST USAGE
     * Later elements in MotionAnimationSpeeds should contain a higher value
     * A speed equal to or greater than MotionAnimationSpeeds[n] will 
     *  fade into the motion animation at MotionAnimationNames[n]
     * If a speed falls below the second lowest value in MotionAnimationSpeeds,
     *  The first animation in the list is faded in.
	 */
    int animationIndex = -1;

    public string[] MotionAnimationNames;
    public float[] MotionAnimationSpeeds;

    void Awake()
    {
        // set driver and agent
        driver = GetComponent<AnimationDriver>();
        agent = GetComponent<NavMeshAgent>();
    }

    void LateUpdate()
    {
        if (agent != null) Speed = agent.velocity.magnitude;
        float acceleration = Speed - prevSpeed;
        prevSpeed = Speed;

        //set desired speed
        float desSpeed = Speed;
        //negate tolerance
        desSpeed += (acceleration > 0) ? -SpeedTolerance : SpeedTolerance;

		//loop over every MotionAnimationSpeed
		int desIndex = 0;
		for(int i = 0; i < MotionAnimationSpeeds.Length; ++i){
            // as more elements fit the demand, the "last" will always be in desIndex
            // nonetheless, at a demand equal to desSpeed, the larger ani. will play
            if (desSpeed > MotionAnimationSpeeds[i]) {
                desIndex = i;
            }
		}

		//if the Desired Index has changed, blend in the new animation
		if(desIndex != animationIndex){
            driver.BlendMotion(MotionAnimationNames[desIndex]);
            animationIndex = desIndex;
		}
	}
}

/*
 * Moves one racing monkey upward in two phases of linear iTween segments, each with a random
 * duration and length. Setup marks phase one, AssignTimeComplete then plans it and stores whatever
 * time and distance remain, and GameStart sets the monkey moving; each finished segment calls
 * AssignSpeed again. When phase one runs out, phase two is planned from the stored remainder and
 * starts at once. When phase two runs out, MonkeyMain is told the race ended. A trigger hit can
 * stop the chain and make one chosen monkey fall.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonkeySpeedController : MonoBehaviour {

    public int Index;
    private List<float> distanceInterval;
    private List<float> timeInterval;
    private int currentIndex;
    private float remainingTime;
    private float remainingDistance;
    private bool phaseOne;
    public bool Fall;

    private int direction;
    private float speed;

    private void Awake(){
        distanceInterval = new List<float>();
        timeInterval = new List<float>();

    }

	void Update () {

	}

    public void AssignTimeComplete(float time){
        if(distanceInterval==null){
            distanceInterval = new List<float>();
        }

        if(timeInterval==null){
            timeInterval = new List<float>();
        }

        distanceInterval.Clear();
        timeInterval.Clear();

        // Integer Random.Range gives 3 to 12 segments.
        int segmentCount = Random.Range(3,13);
        float phaseTime;
        if(phaseOne){
            phaseTime = MonkeyMain.Instance().AverageTime * Random.Range(0.3f,0.6f);
            // Phase two later receives the part of the time that phase one did not use.
            remainingTime = time - phaseTime;
        }else{
            phaseTime = remainingTime;
        }
        float timePerSegment = phaseTime / segmentCount;

        if(phaseOne){
            remainingDistance = MonkeyMain.Instance().Distance * Random.Range(0.4f,0.6f);
        }        
        float phaseDistance = phaseOne ? MonkeyMain.Instance().Distance - remainingDistance : remainingDistance;
        float distancePerSegment = phaseDistance / segmentCount;
        for( int i = 0 ; i < segmentCount; i++){
            float segmentTime = Random.Range(timePerSegment * 0.75f, timePerSegment * 1.25f);
            timeInterval.Add( segmentTime );
            phaseTime -= segmentTime;

            float segmentDistance = Random.Range(distancePerSegment * 0.75f, distancePerSegment * 1.25f);
            distanceInterval.Add( segmentDistance );
            phaseDistance -= segmentDistance;
        }
        //perform check
        phaseTime /= segmentCount;
        phaseDistance /= segmentCount;
        for(int i = 0; i < segmentCount; i++){
            timeInterval[i]+= phaseTime;
            distanceInterval[i]+= phaseDistance;
        }
        currentIndex = 0;
        // Phase one is only planned here; GameStart starts it.
        if(!phaseOne){
            AssignSpeed();
        }

    }

    public void Ready(int i){
        
        switch (i){
            case 0:
                GetComponent<MonkeySpriteController>().PlayAnimation("monkey_idle");
                break;
            case 1:
                GetComponent<MonkeySpriteController>().PlayAnimation("monkey_ready");
                break;
            case 2:
                GetComponent<MonkeySpriteController>().PlayAnimation("monkey_climb");
                break;
        }
    }

    public void GameStart(){
        AssignSpeed();
    }

    public void AssignSpeed(){
        // Out of segments: if phaseOne is true, phase one has ended and phase two is planned;
        // otherwise phase two has ended, phaseOne is set back and the race ends.
        if(currentIndex >= distanceInterval.Count){
            if(!phaseOne){
                phaseOne = !phaseOne;
                MonkeyMain.Instance().EndRace();
            }else{
                phaseOne = false;
                AssignTimeComplete(0);
            }

        }else{
            // oncomplete calls AssignSpeed by name, chaining the next segment.
            iTween.MoveTo(gameObject,iTween.Hash("y",gameObject.transform.position.y + distanceInterval[currentIndex], "time", timeInterval[currentIndex], "easetype", "linear", "oncomplete", "AssignSpeed"));
            currentIndex ++;
        }
    }

    public void RaceEnd(){
        MonkeyMain.Instance().EndRace();
        print("race end!");
    }

    public void Setup(){
        phaseOne = true;
    }

    void OnTriggerEnter2D(Collider2D c){
        c.gameObject.transform.root.GetComponent<MonkeyBambooGenerator>().BrickHit();
        // Only the monkey whose Index matches GetEagle falls; stopping its tweens ends its segment
        // chain.
        if(MonkeyMain.GetEagle()==Index){
            c.gameObject.transform.root.GetComponent<MonkeyBambooGenerator>().TrollCloud();
            iTween.Stop(gameObject);
            GetComponent<MonkeySpriteController>().PlayAnimation("monkey_fall");
            iTween.MoveTo(gameObject,iTween.Hash("y",-200,"speed",20,"easetype", "linear"));
        }
    }

    public void SetLoadingMoveSpeed(float i){
        speed = i;
    }

    public void SetLoadingMoveDirection(int i){
        direction = i;
    }

    /// <summary>
    /// For example, direction -1, speed 50 and delta 0.02 move it 1 unit left.
    /// </summary>
    public void LoadingAnimation(float delta){
        transform.localPosition += new Vector3(direction * speed * delta,0,0);
    }




    
}

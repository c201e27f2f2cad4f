using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SicboAudioController : MonoBehaviour {

    public static SicboAudioController Instance;

    public AudioSource SourceEffect;

    public AudioClip[] SmallBig;
    public AudioClip[] DiceNumber;

    // Use this for initialization
    void Start () {
        Instance = this;

    }

    /// <summary>
    /// Speaks each die 0.5 s apart, then after a further 1 s says small or big.
    /// </summary>
    public IEnumerator VoiceResult(int[] faces){
        print("asdasdasd");
        
        int i = 0;
        int total = 0;
        for(i = 0; i < faces.Length; i++){
            yield return new WaitForSeconds(0.5f);
            // Die faces start at 1, so DiceNumber must hold six clips in face order.
            SourceEffect.PlayOneShot(DiceNumber[faces[i]-1]);
            total += faces[i];
        }
        yield return new WaitForSeconds(1f);
        // Index 1 (big) when the total is over the dice's mean, 3.5 a die. With three dice that
        // means 11 or more.
        SourceEffect.PlayOneShot(SmallBig[total > (faces.Length * 3.5f) ? 1 : 0]);
    }
}

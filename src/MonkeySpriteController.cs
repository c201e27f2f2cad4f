/*
 * Swaps and plays the Animator controller of a monkey sprite; for monkeys, it also shows the
 * matching number sprite on the child named Number.
 */
using UnityEngine;

public class MonkeySpriteController : MonoBehaviour {
    public RuntimeAnimatorController[] MonkeyAnimator;
    public Sprite[] Numbers;
    public bool IsMonkey;

    private Animator animator;
    private SpriteRenderer numberRenderer;

	public void SetMonkeyAnimator(int i){
        CheckAnimator();
        animator.runtimeAnimatorController = MonkeyAnimator[i];
        if(IsMonkey){
            if(numberRenderer==null){
                GetMonkeyNumberSprite();
            }
            // MonkeyAnimator and Numbers share the index i.
            numberRenderer.sprite = Numbers[i];
        }
    }

    /// <summary>
    /// The Animator is cached only in SetMonkeyAnimator, so that must run before this or
    /// PlayBackSpeed; "stop" freezes playback at speed 0.
    /// </summary>
    public void PlayAnimation(string animate){
        if(animate=="stop"){
            animator.speed = 0;
        }else{
            animator.speed = 1;
            animator.Play(animate);
        }
        
    }

    public void PlayBackSpeed(float s){
        print(s);
        animator.speed = s;
    }

    private void CheckAnimator(){
        if(animator==null){
            animator = GetComponent<Animator>();
        }
    }

    private void GetMonkeyNumberSprite(){
        numberRenderer = transform.FindChild("Number").GetComponent<SpriteRenderer>();
    }

}

/*
 * Drives the result panel of the monkey race. SetResult and SetPayrate set text and switch the
 * panel on, while the two coroutines, started by callers, play a reveal. Each reveal waits, asks
 * MonkeyMain to run ShowWukong, fills a sprite radially from 0 to 1 through an iTween callback,
 * then flickers random digits before settling on the real number. Disabling the panel hides the
 * result, the pay rate and both sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MonkeyResultController : MonoBehaviour {

    public Text Result;
    public Text Payrate;
    public Image FreeMonkeySprite;
    public Text FreeMonkeyText;

    public Image JackpotSprite;
    public Text Jackpot;
    public void SetResult(string s){
        gameObject.SetActive(true);
        Result.text = s;
        Result.gameObject.SetActive(true);
    }

    public void SetPayrate(string s){
        gameObject.SetActive(true);
        Payrate.text = s;
        Payrate.gameObject.SetActive(true);
    }

    public IEnumerator SetJackpot(int j){
        yield return new WaitForSeconds(2);
        MonkeyMain.Instance().StartCoroutine("ShowWukong");
        yield return new WaitForSeconds(2);
        JackpotSprite.gameObject.SetActive(true);
        Jackpot.gameObject.SetActive(false);
        JackpotSprite.fillAmount = 0;
        // iTween calls UpdateFillAmountJackpot by name on this object throughout the 1 s fill.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 1, "easetype", "linear","onupdate","UpdateFillAmountJackpot"));
        yield return new WaitForSeconds(1);
        Jackpot.gameObject.SetActive(true);
        float delay = 0.1f;
        // Each wait is 10% longer than the last, starting at 0.1 s, so the loop ends after 20
        // random digits, about 5.7 s in all.
        while(true){
            Jackpot.text = Random.Range(1,10).ToString();
            yield return new WaitForSeconds(delay);
            delay *= 1.1f;
            if(delay > 0.65f){
                break;
            }
        }
        Jackpot.text = j.ToString();
    }

    public IEnumerator SetFreeMonkey(int i){
        yield return new WaitForSeconds(2);
        MonkeyMain.Instance().StartCoroutine("ShowWukong");
        yield return new WaitForSeconds(2);
        FreeMonkeySprite.gameObject.SetActive(true);
        FreeMonkeyText.gameObject.SetActive(false);
        FreeMonkeySprite.fillAmount = 0;
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 1, "easetype", "linear","onupdate","UpdateFillAmount"));
        yield return new WaitForSeconds(1);
        FreeMonkeyText.gameObject.SetActive(true);
        float delay = 0.1f;
        while(true){
            // Random.Range with ints excludes the upper bound, so these digits run from 1 to 6.
            FreeMonkeyText.text = Random.Range(1,7).ToString();
            yield return new WaitForSeconds(delay);
            delay *= 1.1f;
            if(delay > 0.65f){
                break;
            }
        }
        FreeMonkeyText.text = i.ToString();
    }

    private void UpdateFillAmount(float value){
        FreeMonkeySprite.fillAmount = value;
    }

    private void UpdateFillAmountJackpot(float value){
        JackpotSprite.fillAmount = value;
    }

    void OnDisable(){
        Result.gameObject.SetActive(false);
        Payrate.gameObject.SetActive(false);
        FreeMonkeySprite.gameObject.SetActive(false);
        JackpotSprite.gameObject.SetActive(false);
    }
}

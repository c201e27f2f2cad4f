/*
 * Shows one playing card that slides in, flips to reveal a face taken from a sheet texture, and
 * slides away. Start gives the back and front unlit transparent materials and scales the front
 * texture so that one cell of the sheet fills it, then places the card 10 units per Direction to
 * the side of its rest position. Reveal stores suit and rank and turns the card edge-on; when that
 * turn ends, NumberShift offsets the front texture to the face's cell and completes the turn.
 */
using UnityEngine;

public class DragonTigerCard : MonoBehaviour
{
    /// <summary>
    /// Each suit code selects a row of the face sheet in NumberShift.
    /// </summary>
    private const int SPADE = 3;//♠
    private const int HEART = 2;//♥
    private const int DIAMOND = 0;//♦
    private const int CLUB = 1;//♣

    public AudioClip CardFlip;
    public int Direction;
    public Vector3 position = new Vector3(4, 2.6f, 0);
    public Shader UnlitTransparent;
    public Texture DeckCover;
    public Texture SuittTexture;

    int[] face = new int[2];
    // Use this for initialization
    void Start()
    {
        transform.Find("Back").GetComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
        transform.Find("Back").GetComponent<MeshRenderer>().material.mainTexture = DeckCover;
        transform.Find("Front").GetComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
        transform.Find("Front").GetComponent<MeshRenderer>().material.mainTexture = SuittTexture;
        transform.Find("Front").GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(DragonTigerMain.SuitWidth, DragonTigerMain.SuitHeight);

        // For example, Direction -1 starts the card at x = 4 - 10 = -6, and CardMoveIn tweens x
        // back to 4.
        transform.position = position + new Vector3(10 * Direction, 0, 0);
    }

    public void Reset()
    {
        // Restores the starting rotation and offset so the card can be dealt again.
        transform.rotation = Quaternion.Euler(Vector3.zero);
        transform.position = position + new Vector3(10 * Direction, 0, 0);
    }

    public void CardMoveIn()
    {
        iTween.MoveTo(this.gameObject, iTween.Hash("x", position.x, "time", 0.4f, "easetype", "linear"));
    }

    public void CardMoveOut()
    {
        // Tweens only y, to 9, so the card leaves upward from wherever it is.
        iTween.MoveTo(this.gameObject, iTween.Hash("y", 9, "time", 0.4f, "easetype", "linear"));
    }

    public void Reveal(int suit, int rank)
    {
        face[0] = suit;
        face[1] = rank;
        // Turning to -90 leaves the card edge-on, which hides the texture change that NumberShift
        // makes when the turn completes.
        iTween.RotateTo(this.gameObject, iTween.Hash("y", -90, "time", 0.1f, "easetype", "linear", "oncomplete", "NumberShift"));

        GetComponent<AudioSource>().PlayOneShot(CardFlip);
    }

    void NumberShift()
    {
        float YShift = 0;
        switch (face[0])
        {
            case SPADE:
                YShift = DragonTigerMain.SuitHeight * 3;
                break;
            case HEART:
                YShift = DragonTigerMain.SuitHeight * 2;
                break;
            case DIAMOND:
                YShift = DragonTigerMain.SuitHeight * 0;
                break;
            case CLUB:
                YShift = DragonTigerMain.SuitHeight * 1;
                break;
        }
        // Rank 1 is the first column; for example, rank 5 gives XShift = 4 × SuitWidth.
        float XShift = DragonTigerMain.SuitWidth * (face[1] - 1);

        transform.FindChild("Front").GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(XShift, YShift));
        // Jumps to 90 and turns to 180, so the second half of the flip shows the new face.
        transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
        iTween.RotateTo(this.gameObject, iTween.Hash("y", 180, "time", 0.1f, "easetype", "linear"));
    }
}

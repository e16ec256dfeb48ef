/*
 * Pooled sprite that, once SetDestino sets it up as gold or metal, flies upward with random drift
 * and spin while fading out. It despawns after five seconds.
 */
using PathologicalGames;
using UnityEngine;

public class GoldTokenFound : MonoBehaviour
{
    private float Accel;
    public LevelObjective Destino;
    public float Lerp;
    public Vector3 OriginalPosition;
    private bool PullDown;
    private float RandomPosition;
    private float XRot;
    private float YRot;
    private SpriteRenderer sprite;
    private float YMax;

    public Sprite Gold;
    public Sprite Metal;
    void Start()
    {
    }

    public void Awake()
    {

    }

    void Update()
    {
        // At 0.2 per second, Lerp reaches 1 (fully transparent) after 5 s.
        Lerp += Time.deltaTime * 0.2f;
        sprite.color = Color.Lerp(Color.white, new Color32(255, 255, 255, 0), Lerp);

        if (Lerp >= 1f)
        {
            Completed();
        }
        // RandomPosition comes from integer Random.Range(-40, 40), so the horizontal drift is
        // between -200 and 195 units per second.
        transform.position = new Vector3(transform.position.x + RandomPosition * Time.deltaTime * 5, transform.position.y + Accel * Time.deltaTime, transform.position.z);
        transform.Rotate(XRot * Time.deltaTime, YRot * Time.deltaTime, 0);

        // Upward acceleration grows by 2200 per second squared until the sprite first passes YMax.
        // After that, each frame spent above YMax removes 2720 per second from it.
        if (!PullDown)
        {
            Accel += 550f*Time.deltaTime * 4;
        }
        if (transform.position.y > YMax)
        {
            PullDown = true;
            Accel -= 680f*Time.deltaTime * 4;
        }
    }

    public void SetDestino(bool _metal)
    {
        OriginalPosition = gameObject.transform.position;
        sprite = gameObject.GetComponent<SpriteRenderer>();
        sprite.sprite = _metal?Metal:Gold;
        gameObject.transform.localScale = Vector3.one;
        Lerp = 0;
        RandomPosition = UnityEngine.Random.Range(-40, 40);
        XRot = UnityEngine.Random.Range(-150, 150);
        YRot = UnityEngine.Random.Range(-150, 150);
        PullDown = false;

        YMax = transform.position.y + UnityEngine.Random.Range(50, 150);
        Accel = 0;
        // Update runs once right away, after sprite has been fetched, because Update uses it.
        Update();
    }

    
    void Completed()
    {
        
        PoolManager.Pools["BoardItems"].Despawn(transform);
    }
}

/*
 * Pulses a sprite's colour between two tints. It either goes back and forth over a fixed period or
 * follows a Perlin-noise path. Start seeds the phase from an offset, multiplies both tints by the
 * sprite's starting colour and shows the first tint. Update then advances time every frame and
 * writes the lerped colour. OnEnable and OnDisable set the phase back to zero.
 */
using UnityEngine;

public class AlphaPulse : MonoBehaviour
{
    public Color fromColor;
    public Color toColor;
    private bool swapped;

    public float period;
    public Vector2 offset;
    private float time;

    public bool useNoise;
    public Vector2 noiseStart;
    public bool randomiseNoiseStart;
    public SpriteRenderer sp;

    private Color originalColor;

    // Start is called before the first frame update
    void Start()
    {
        time = 0;
        // A y of zero makes x a fixed phase offset. Otherwise a random offset between x and y is
        // drawn.
        if (offset.y == 0)
        {
            time += offset.x;
        } else
        {
            time += Random.Range(offset.x, offset.y);
        }

        swapped = false;
        if (period != 0)
        {
            // Folds the offset into a single period and flips direction once for each whole period
            // removed. For example, period 2 and offset 5 go 5 to 3 (swapped), then to 1 (not
            // swapped). With a zero period this loop would never end, so it is skipped.
            while (time > period)
            {
                time -= period;
                swapped = !swapped;
            }
        }


        if (sp == null)
        {
            sp = GetComponent<SpriteRenderer>();
        }

        if (sp == null)
        {
            Destroy(this);
            return;
        }

        originalColor = sp.color;

        // Multiplies component by component, so both ends are relative to the colour the sprite
        // had at start.
        fromColor = fromColor * originalColor;
        toColor = toColor * originalColor;

        sp.color = fromColor;

        if (randomiseNoiseStart)
        {
            // Scales each seed by a random fraction, so the inspector values act as upper bounds
            // for the noise start point.
            this.noiseStart.x = Random.value * this.noiseStart.x;
            this.noiseStart.y = Random.value * this.noiseStart.y;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!useNoise)
        {
            // Each half-cycle lerps from -> to, then the next half runs back; the ends stay put, so
            // a colour written from outside keeps its end.
            if (time <= period)
            {
                time += Time.deltaTime;
                sp.color = swapped ? Color.Lerp(toColor, fromColor, time / period) : Color.Lerp(fromColor, toColor, time / period);
            }
            else
            {
                // The overshoot is carried over rather than dropped, but the wrapping frame writes
                // no colour.
                time -= period;
                swapped = !swapped;
            }
        } else
        {
            if (period != 0)
            {
                // In noise mode, period acts as a time scale: period 2 walks the noise at half
                // speed. Both axes advance together, so the sample moves diagonally.
                time += Time.deltaTime / period;
            } else
            {
                time += Time.deltaTime;
            }
            sp.color = Color.Lerp(fromColor, toColor, Mathf.PerlinNoise(noiseStart.x + time, noiseStart.y + time));
        }
    }

    private void OnEnable()
    {
        // Start runs after the first OnEnable, so the offset seed only survives the first enable;
        // later enables restart at phase zero.
        time = 0;
        // Every enable starts at fromColor.
        swapped = false;
    }

    private void OnDisable()
    {
        time = 0;
        swapped = false;
    }
}

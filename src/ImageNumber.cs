/*
 * Displays an integer as a row of digit Images, one sprite per digit taken from m_sprite_numbers.
 * Init must run first: it builds a visible "show" child and an inactive "hide" child, and pools
 * ten Images under the hidden one. SetNumber stores the value and redraws it: ShowImages moves
 * Images between the pool and the shown list to match the digit count, SetPositionImages lays them
 * out by alignment, and SetSprite assigns the sprites. SetNumberEffect instead runs a coroutine
 * that pulses the scale while counting up from the previous effect's value to the new one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class ImageNumber : MonoBehaviour
{
    /// <summary>
    /// Chooses where the digit row sits relative to this object's origin; SetPositionImages turns
    /// it into the first digit's x offset.
    /// </summary>
    public enum NUMBER_ALIGNMENT
    {
        RIGHT,
        CENTER,
        LEFT,
    }

    /// <summary>
    /// Each new digit Image gets this size, and its x plus m_number_gap is the step between
    /// neighbouring digits.
    /// </summary>
    public Vector2 m_number_size;
    public float m_number_gap;
    public NUMBER_ALIGNMENT alignment = NUMBER_ALIGNMENT.CENTER;

    public Sprite[] m_sprite_numbers;

    /// <summary>
    /// Digits currently shown, in left-to-right order; the stack is the pool of spare Images parked
    /// under the inactive hide object.
    /// </summary>
    private List<Image> m_list_img_number = new List<Image>();
    private Stack<Image> m_stack_img_number = new Stack<Image>();

    private Transform trans_show;
    private Transform trans_hide;

    /// <summary>
    /// m_before_value is where the next count-up starts, and only a finished NumberEffect updates
    /// it, not SetNumber(long).
    /// </summary>
    private long m_number_value;
    private long m_before_value;

    private Coroutine m_coroutine_number_effect;

    public void Init()
    {
        GameObject obj_show = new GameObject("show");
        trans_show = obj_show.transform;

        trans_show.SetParent(transform);
        trans_show.localScale = Vector3.one;
        trans_show.localPosition = Vector3.zero;

        GameObject obj_hide = new GameObject("hide");
        obj_hide.SetActive(false);
        trans_hide = obj_hide.transform;

        trans_hide.SetParent(transform);
        trans_hide.localScale = Vector3.one;
        trans_hide.localPosition = Vector3.zero;

        // The pool starts with ten digits, and Pop adds three more whenever it runs empty.
        for (int i = 0; i < 10; i++)
        {
            CreateNumbers();
        }
    }

    private void CreateNumbers()
    {
        GameObject obj_number = new GameObject("Number");

        Image img_number = obj_number.AddComponent<Image>();
        img_number.raycastTarget = false;
        img_number.GetComponent<RectTransform>().sizeDelta = m_number_size;

        Push(img_number);
    }

    private void Push(Image img_num)
    {
        m_stack_img_number.Push(img_num);
        img_num.transform.SetParent(trans_hide);
    }

    private Image Pop()
    {
        if (m_stack_img_number.Count == 0)
        {
            for (int i = 0; i < 3; i++)
            {
                CreateNumbers();
            }
        }

        Image img_num = m_stack_img_number.Pop();
        // SetParent keeps the world transform by default, so the local scale is reset to one after
        // the move.
        img_num.transform.SetParent(trans_show);
        img_num.transform.localScale = Vector3.one;
    
        return img_num;
    }

    public float GetTotalWitdh()
    {
        // Row width is the digit widths plus the gaps between them, e.g. 3 digits of width 50 with
        // gap 10 gives 170.
        return m_list_img_number.Count * m_number_size.x + (m_number_gap * (m_list_img_number.Count - 1));
    }

    public float GetTotalWitdh(int num_count)
    {
        return num_count * m_number_size.x + (m_number_gap * (num_count - 1));
    }

    public void SetNumber(long value)
    {
        m_number_value = value;
        SetNumber();
    }

    /// <summary>
    /// 카운트가 증가하는 듯한, 이펙트 효과훌륭
    /// </summary>
    /// <param name="value"></param>
    public void SetNumberEffect(long value)
    {
        m_number_value = value;
        // A running effect is stopped first, so only one coroutine sets the number.
        if (m_coroutine_number_effect != null)
            StopCoroutine(m_coroutine_number_effect);
        m_coroutine_number_effect = StartCoroutine(NumberEffect());
    }

    /// <summary>
    /// Only the currently shown digits are tinted; pooled Images keep whatever colour they last
    /// had.
    /// </summary>
    public void SetImageAlpha(float alpha)
    {
        for (int i = 0, cnt = m_list_img_number.Count; i < cnt; i++)
        {
            m_list_img_number[i].color = new Color(1, 1, 1, alpha);
        }
    }

    IEnumerator NumberEffect()
    {
        // time rises by deltaTime*10/3 per frame, so the effect lasts about 0.3 s; time_size runs
        // twice as fast, growing the scale to 1.3 in the first half and shrinking it back in the
        // second, e.g. time 0.25 gives scale 1.15.
        float time = 0;
        float time_size = 0;
        long resultNumber = m_number_value;

        while (time < 1)
        {
            time += Time.deltaTime * 10 / 3;

            time_size = time * 2;

            if (time_size < 1)
            {
                transform.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.3f, 1.3f, 1), time_size);
            }
            else
            {
                transform.localScale = Vector3.Lerp(new Vector3(1.3f, 1.3f, 1), Vector3.one, time_size - 1);
            }

            // The value is interpolated as floats and rounded to an int each frame, counting from
            // m_before_value toward the target.
            m_number_value = Mathf.RoundToInt(Mathf.Lerp(m_before_value, resultNumber, time));
            SetNumber();

            yield return null;
        }

        // Snaps to the exact target and records it as the start of the next count-up.
        m_before_value = m_number_value = resultNumber;
        SetNumber();
    }
 
    private void SetNumber()
    {
        // The string length sets how many Images are shown, e.g. 1050 needs four.
        string str_number = m_number_value.ToString();

        ShowImages(str_number.Length);
        SetPositionImages();
        SetSprite(str_number);
    }

    private void ShowImages(int number_count)
    {
        if (m_list_img_number.Count > number_count)
        {
            while (m_list_img_number.Count != number_count)
            {
                // Extra Images are taken from the front and returned to the pool; order does not
                // matter because SetSprite reassigns every sprite.
                Image img = m_list_img_number[0];
                m_list_img_number.RemoveAt(0);
                Push(img);
            }
        }
        else if (m_list_img_number.Count < number_count)
        {
            while (m_list_img_number.Count != number_count)
            {
                Image img = Pop();
                m_list_img_number.Add(img);
            }
        }
    }

    private void SetPositionImages()
    {
        float img_size = m_number_size.x;
        float left_x = 0;

        switch (alignment)
        {
            case NUMBER_ALIGNMENT.RIGHT:

                // RIGHT places the last digit at zero and the others to its left.
                left_x = -((m_list_img_number.Count - 1) * (img_size + m_number_gap));

                break;

            case NUMBER_ALIGNMENT.CENTER:

                // Width 50 and gap 10 give a step of 60; four digits get left_x = -(1*60+30) =
                // -90, so they sit at -90, -30, 30 and 90, while three digits start at -60, giving
                // -60, 0 and 60, both centred on zero.
                if (m_list_img_number.Count % 2 == 0)
                {
                    left_x = -((m_list_img_number.Count / 2 - 1) * (img_size + m_number_gap) + ((img_size + m_number_gap) / 2f));
                }
                else
                {
                    left_x = -((m_list_img_number.Count / 2) * (img_size + m_number_gap));
                }

                break;

            case NUMBER_ALIGNMENT.LEFT:

                left_x = 0;

                break;
        }

        for (int i = 0, cnt = m_list_img_number.Count; i < cnt; i++)
        {
            m_list_img_number[i].transform.localPosition = new Vector3(left_x + ((img_size + m_number_gap) * i), 0, 0);
        }
    }

    private void SetSprite(string str_number)
    {
        char[] arr_str_number = str_number.ToCharArray();

        for (int i = 0, cnt = arr_str_number.Length; i < cnt; i++)
        {
            // Each character is parsed as a digit 0–9 and used as an index into m_sprite_numbers,
            // so that array must hold the ten digit sprites in order.
            int number = int.Parse(arr_str_number[i].ToString());

            m_list_img_number[i].sprite = m_sprite_numbers[number];
        }
    }
}

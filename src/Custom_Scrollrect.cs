using System.Collections.Generic;
using UnityEngine;

namespace GalvaTor
{
    public static class Define
    {
        /// <summary>
        /// JumpToDataIndex 이동 방식
        /// </summary>
        public enum TweenType
        {
            immediate,  // 바로 이동
        }
    }

    /// <summary>
    /// Custom_Scrollrect 에 데이터를 주는 쪽 (씬)
    /// </summary>
    public interface ICustom_Scrollrect
    {
        /// <summary>
        /// 데이터 개수
        /// </summary>
        int Custom_Scrollrect_GetItemCount(Custom_Scrollrect scroller);

        /// <summary>
        /// 데이터 하나의 높이
        /// </summary>
        float Custom_Scrollrect_GetItemSize(Custom_Scrollrect scroller, int dataIndex);

        /// <summary>
        /// 데이터 하나의 셀. scroller.Add_Item(템플릿) 으로 만들고 데이터를 넣어서 돌려준다
        /// </summary>
        Custom_Scrollrect_Item GetItem(Custom_Scrollrect scroller, int dataIndex, int cellIndex);
    }

    /// <summary>
    /// 세로 스크롤 리스트. 컨트롤러에게 개수/높이/셀을 물어 m_trans_content 아래에 위에서부터 셀을 줄지어 놓는다.
    /// ReloadData 때 이전 셀은 꺼서 풀에 넣고, Add_Item 이 같은 템플릿의 셀을 다시 쓴다.
    /// </summary>
    public class Custom_Scrollrect : MonoBehaviour
    {
        public Transform m_trans_content;   // 셀들의 부모. 스크롤하면 이것이 움직인다

        private ICustom_Scrollrect m_controller;
        private bool m_is_keep_position;   // ReloadData 때 스크롤 위치 유지 (false 면 맨 위로)

        private List<Custom_Scrollrect_Item> m_list_items = new List<Custom_Scrollrect_Item>();  // 보이는 셀
        private List<Custom_Scrollrect_Item> m_list_pool = new List<Custom_Scrollrect_Item>();   // 꺼진 셀
        private List<float> m_list_offsets = new List<float>();   // 데이터별 시작 위치
        private List<float> m_list_sizes = new List<float>();     // 데이터별 높이
        private float m_total_size;
        private float m_scroll_position;   // 0 = 맨 위

        /// <summary>
        /// 데이터 주는 쪽. is_keep_position 이면 ReloadData 해도 보던 자리에 머문다 (데이터가 바뀌는 리스트용)
        /// </summary>
        public void Set_Controller(ICustom_Scrollrect controller, bool is_keep_position)
        {
            m_controller = controller;
            m_is_keep_position = is_keep_position;
        }

        /// <summary>
        /// 셀을 모두 다시 만든다. 스크롤 위치는 유지(새 길이 안으로 자름)하거나 맨 위로
        /// </summary>
        public void ReloadData()
        {
            // 지금 셀들은 끄면 OnItemDisable 로 풀에 들어간다
            Custom_Scrollrect_Item[] old_items = m_list_items.ToArray();
            for (int i = 0; i < old_items.Length; i++)
            {
                if (old_items[i] == null)
                {
                    continue;
                }
                old_items[i].gameObject.SetActive(false);
                OnItemDisable(old_items[i]);
            }
            m_list_items.Clear();
            m_list_offsets.Clear();
            m_list_sizes.Clear();
            m_total_size = 0f;

            if (m_controller == null)
            {
                return;
            }

            int count = m_controller.Custom_Scrollrect_GetItemCount(this);
            for (int i = 0; i < count; i++)
            {
                float size = m_controller.Custom_Scrollrect_GetItemSize(this, i);
                m_list_offsets.Add(m_total_size);
                m_list_sizes.Add(size);
                m_total_size += size;
            }

            for (int i = 0; i < count; i++)
            {
                Custom_Scrollrect_Item item = m_controller.GetItem(this, i, m_list_items.Count);
                if (item == null)
                {
                    continue;
                }
                item.m_data_index = i;
                OnItemEnable(item);
                PlaceItem(item);
            }

            SetScrollPosition(m_is_keep_position ? m_scroll_position : 0f);
        }

        /// <summary>
        /// 템플릿으로 셀 하나를 꺼낸다. 풀에 같은 템플릿의 셀이 있으면 그것을 켜서 쓰고, 없으면 복제
        /// </summary>
        public Custom_Scrollrect_Item Add_Item(Custom_Scrollrect_Item template)
        {
            Transform parent = GetContent();
            Custom_Scrollrect_Item item = null;

            for (int i = 0; i < m_list_pool.Count; i++)
            {
                if (m_list_pool[i] != null && m_list_pool[i].m_template == template)
                {
                    item = m_list_pool[i];
                    m_list_pool.RemoveAt(i);
                    break;
                }
            }

            if (item == null)
            {
                GameObject obj_item = Instantiate(template.gameObject, parent);
                item = obj_item.GetComponent<Custom_Scrollrect_Item>();
                item.m_template = template;
            }

            item.m_scroller = this;
            item.transform.SetAsLastSibling();
            item.gameObject.SetActive(true);

            return item;
        }

        /// <summary>
        /// data_index 의 셀이 보이게 스크롤한다. is_center 면 가운데, 아니면 맨 위에 맞춘다.
        /// TweenType 은 immediate 만 있어서 바로 옮기고 jump_complete 를 부른다
        /// </summary>
        public void JumpToDataIndex(int data_index, bool is_center, Define.TweenType tween_type = Define.TweenType.immediate, float tween_time = 0f, System.Action jump_complete = null)
        {
            float target = 0f;

            if (m_list_offsets.Count > 0)
            {
                if (data_index < 0)
                {
                    data_index = 0;
                }
                if (data_index > m_list_offsets.Count - 1)
                {
                    data_index = m_list_offsets.Count - 1;
                }

                target = m_list_offsets[data_index];
                if (is_center)
                {
                    target -= (GetViewSize() - m_list_sizes[data_index]) / 2f;
                }
            }

            SetScrollPosition(target);

            if (jump_complete != null)
            {
                jump_complete();
            }
        }

        /// <summary>
        /// 셀이 켜짐 -> 보이는 셀 목록으로
        /// </summary>
        public void OnItemEnable(Custom_Scrollrect_Item item)
        {
            m_list_pool.Remove(item);
            if (m_list_items.Contains(item) == false)
            {
                m_list_items.Add(item);
            }
        }

        /// <summary>
        /// 셀이 꺼짐 -> 풀로
        /// </summary>
        public void OnItemDisable(Custom_Scrollrect_Item item)
        {
            m_list_items.Remove(item);
            if (m_list_pool.Contains(item) == false)
            {
                m_list_pool.Add(item);
            }
        }

        /// <summary>
        /// 셀을 자기 데이터 자리(위에서부터 아래로)에 놓고 높이를 맞춘다
        /// </summary>
        public void PlaceItem(Custom_Scrollrect_Item item)
        {
            if (item.m_data_index < 0 || item.m_data_index >= m_list_offsets.Count)
            {
                return;
            }

            float offset = m_list_offsets[item.m_data_index];
            float size = m_list_sizes[item.m_data_index];
            item.transform.localPosition = new Vector3(0f, -offset, 0f);

            // 셀 높이를 데이터 높이로 (Awake 전이면 건너뜀)
            if (item.m_rect_transform != null)
            {
                item.m_rect_transform.sizeDelta = new Vector2(item.m_rect_transform.sizeDelta.x, size);
            }
        }

        /// <summary>
        /// 0 ~ (전체 높이 - 보이는 높이) 로 잘라서 content 를 위로 올린다
        /// </summary>
        void SetScrollPosition(float position)
        {
            float max = m_total_size - GetViewSize();
            if (position > max)
            {
                position = max;
            }
            if (position < 0f)
            {
                position = 0f;
            }

            m_scroll_position = position;
            GetContent().localPosition = new Vector3(0f, m_scroll_position, 0f);
        }

        float GetViewSize()
        {
            RectTransform rect_transform = GetComponent<RectTransform>();
            if (rect_transform == null)
            {
                return 0f;
            }
            return rect_transform.sizeDelta.y;
        }

        Transform GetContent()
        {
            return m_trans_content != null ? m_trans_content : transform;
        }
    }
}

using UnityEngine;

namespace GalvaTor
{
    /// <summary>
    /// Custom_Scrollrect 의 셀. 상속해서 쓰고, 라이프사이클을 덮어쓸 때는 base 를 부른다.
    /// </summary>
    public class Custom_Scrollrect_Item : MonoBehaviour
    {
        // 인스펙터 필드가 아님 (프로퍼티)
        public Custom_Scrollrect m_scroller { get; set; }       // 이 셀을 만든 스크롤 (템플릿이면 null)
        public Custom_Scrollrect_Item m_template { get; set; }  // 복제 원본 (풀에서 같은 템플릿 찾기용)
        public int m_data_index { get; set; }

        public RectTransform m_rect_transform { get; private set; }

        /// <summary>
        /// 스크롤이 셀 크기와 자리를 정할 RectTransform
        /// </summary>
        protected virtual void Awake()
        {
            m_rect_transform = GetComponent<RectTransform>();
        }

        /// <summary>
        /// 스크롤이 만든 셀이 아니면 템플릿이므로 숨긴다
        /// </summary>
        protected virtual void Start()
        {
            if (m_scroller == null)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 다시 켜진 셀은 보이는 셀로 돌아가고 자기 자리에 놓인다
        /// </summary>
        protected virtual void OnEnable()
        {
            if (m_scroller != null)
            {
                m_scroller.OnItemEnable(this);
                m_scroller.PlaceItem(this);
            }
        }

        /// <summary>
        /// 셀 자체가 꺼지면 (부모가 꺼진게 아니라) 풀로 돌아간다
        /// </summary>
        protected virtual void OnDisable()
        {
            if (m_scroller != null && gameObject.activeSelf == false)
            {
                m_scroller.OnItemDisable(this);
            }
        }
    }
}

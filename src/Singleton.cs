/// <summary>
/// MonoBehaviour 가 아닌 매니저용 싱글톤 (DataManager, TableManager, AnalyticsManager ...)
/// 처음 Instance 를 부를 때 new T() 로 만든다. Singleton&lt;X&gt;.Instance 와 X.Instance 둘 다 같은 인스턴스.
/// </summary>
public class Singleton<T> where T : class, new()
{
    private static T m_instance;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new T();
            }
            return m_instance;
        }
    }
}

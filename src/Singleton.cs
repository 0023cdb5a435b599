using UnityEngine;

// 씬에 하나만 있는 MonoBehaviour 싱글톤. 씬에 없으면 같은 이름의 GameObject를 만들어 붙인다.
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = FindObjectOfType<T>();
                if (m_instance == null)
                    m_instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return m_instance;
        }
        set { m_instance = value; }
    }
}

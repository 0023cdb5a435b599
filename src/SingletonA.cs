using System;

// MonoBehaviour가 아닌 싱글톤. 처음 쓸 때 private 생성자로 한 번 만든다.
public class SingletonA<T> where T : class
{
    private static T m_instance;

    public static T Instance
    {
        get
        {
            if (m_instance == null)
                m_instance = (T)Activator.CreateInstance(typeof(T), true);
            return m_instance;
        }
    }
}

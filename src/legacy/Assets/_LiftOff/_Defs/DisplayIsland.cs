/*
 * Keeps an environment bake running on the assigned ShaderSunDisplay. The bake starts at Start and
 * restarts after each disable and re-enable; the component removes itself when no controller is
 * assigned.
 */
using UnityEngine;

public class DisplayIsland : MonoBehaviour
{

    public ShaderSunDisplay lightController;
    private bool m_BakingEnvironment = false;

    // Use this for initialization
    void Start()
    {
        if (lightController != null)
        {
            m_BakingEnvironment = true;
            lightController.BakeEnvironmentIncrementally();
        }
    }

    void OnDisable()
    {
        // Clearing the flag makes the next Update call BakeEnvironmentIncrementally again.
        m_BakingEnvironment = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (lightController == null)
        {
            DisplayIsland island = GetComponent<DisplayIsland>();
            Destroy(island);
        }
        else if (!m_BakingEnvironment)
        {
            m_BakingEnvironment = true;

            lightController.BakeEnvironmentIncrementally();
        }
    }
}

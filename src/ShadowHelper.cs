/*
 * Switches a light's shadows. At startup it turns on soft shadows when the Shadow preference is 1
 * and otherwise keeps the light's own setting; ActiveShadow toggles them at runtime without
 * touching the preference.
 */
using UnityEngine;

public class ShadowHelper : MonoBehaviour 
{
	private Light m_light;
	private LightShadows light_shadow;

	void Awake () 
    {
		m_light = GetComponent<Light>();
		light_shadow = m_light.shadows;

        if (PlayerPrefs.HasKey("Shadow"))
        {
            bool is_shadow = PlayerPrefs.GetInt("Shadow") == 1 ? true : false;
            if (is_shadow)
            {
                m_light.shadows = LightShadows.Soft;
            }
        }
	}

    public void ActiveShadow(bool active)
    {
        if (active)
        {
            m_light.shadows = LightShadows.Soft;
        }
        else
        {
            m_light.shadows = LightShadows.None;
        }
    }
}

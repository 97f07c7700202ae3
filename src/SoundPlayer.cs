/*
 * Each public method plays one AudioSource held by the SaveManager singleton. The methods take no
 * parameters, so Unity UI events can call them directly.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    public void ButtonClickSound()
    {
        SaveManager.Instance.buttonClickSound.Play();
    }
    public void EquipSound()
    {
        SaveManager.Instance.equipSound.Play();
    }
    public void EquipSound2()
    {
        SaveManager.Instance.equipSound2.Play();
    }
    public void SkillUnlockSound()
    {
        SaveManager.Instance.skillUnlockSound.Play();
    }
    public void SkillSellSound()
    {
        SaveManager.Instance.skillSellSound.Play();
    }
}

// Stand-in for BrireLio.EasyMonetizer, the ads consent dialogue: logged.
namespace BrireLio.EasyMonetizer
{
    public class EasyMonetizer
    {
        public static readonly EasyMonetizer Instance = new EasyMonetizer();
        public void ShowConsentDialogue() => UnityEngine.Debug.Log("Consent dialogue");
    }
}

// The developer settings' namespace, which AudioManager.cs imports; the settings themselves are the
// static fields marked with DevSettingAttribute.
namespace DevSettings
{
}

/// <summary>
/// Safe-area padding for the cross promo canvas that CrossPromoBundleLoader creates; the same
/// behaviour as iPhoneXCompliance under the name the loader adds.
/// </summary>
public class CrossPromoiPhoneXAdjustment : iPhoneXCompliance
{
}

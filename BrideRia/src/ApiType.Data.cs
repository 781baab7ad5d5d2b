/*
 * Names the two smart-home APIs a value can select: GoogleSmartHome and AmazonAlexa.
 */
namespace BrideRia.Data;

public enum ApiType
{
    GoogleSmartHome, AmazonAlexa
}

/*
 * Engine part line of a work slip; everything comes from SlipPart.
 */
namespace TorriLix.Data;

public class EngineSlipPart : SlipPart
{
}

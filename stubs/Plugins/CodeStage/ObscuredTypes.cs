// Stand-in for the Anti-Cheat Toolkit plug-in's ObscuredTypes namespace: GiftManager and
// GiftButtonScript import it but use none of its types, so only the namespace is declared.
namespace CodeStage.AntiCheat.ObscuredTypes
{
}

namespace MumbleProtocol
{
}

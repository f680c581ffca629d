/*
 * Lists the user kinds; Indefinido, listed first, is the default value.
 */
namespace GerenciadorQUAVOTO
{
    public enum TipoUsuario
    {
        Indefinido,
        Cliente,
        Galraro,
    }
}

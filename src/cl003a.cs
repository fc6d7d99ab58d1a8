public class cl003a : Block
{
}

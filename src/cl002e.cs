public class cl002e : Block
{
}

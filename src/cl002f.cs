public class cl002f : Block
{
}

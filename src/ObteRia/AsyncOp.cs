// ObteRia's namespace of asynchronous operations; Loc24Actions imports it.
namespace ObteRia.AsyncOp
{
}

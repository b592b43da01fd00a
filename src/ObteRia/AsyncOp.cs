// Namespace for asynchronous operations. Nothing in it is used yet; Loc24Actions imports it.
namespace ObteRia.AsyncOp
{
}

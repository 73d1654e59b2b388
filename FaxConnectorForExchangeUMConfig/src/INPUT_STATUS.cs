/*
 * Declares a one-method callback interface through which an implementer receives a single
 * ok-or-not status flag.
 */
namespace TalriVia
{
    interface INPUT_STATUS
    {
        void change_status(bool is_ok);
    }
}

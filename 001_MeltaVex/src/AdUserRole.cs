/// <summary>
/// Short-valued user roles; besides None at 0, the assigned codes are only the odd numbers 1, 3, 5
/// and 7.
/// </summary>
public enum AdUserRole : short {
    None = 0,
    User = 1,
    Moderator = 3,
    Admin = 5,
    DocuService = 7,
}

CREATE TABLE [dbo].[Artists] (
    [ID] INT NOT NULL IDENTITY PRIMARY KEY,
    [Name] NVARCHAR(255) NOT NULL,
    [DateOfBirth] DATETIME NULL,
    [BirthCity] NVARCHAR(255) NULL,
    [BirthStateOrProvince] NVARCHAR(255) NULL,
    [BirthCountry] NVARCHAR(50) NULL
)

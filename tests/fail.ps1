param([switch]$NoElevate)
throw 'Hỏng'
